/*
 * Describes one colony count run, the parent row that ResultsWriter.SaveResult inserts into
 * ColonyCountRun before its class rows.
 */
using System;

namespace NewAppFG2.Data
{
    public class CountRun
    {
        /// <summary>
        /// A negative Id makes SaveResult take the next id from storage; SaveResult returns the id
        /// it used.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// SaveResult may append a warning to this text when records with later UTC stamps already
        /// exist.
        /// </summary>
        public string Comments { get; set; }
        public int CreatedBy { get; set; }
        public int Environment { get; set; }
        public int Settings { get; set; }
        public int ResultsGroup { get; set; }
        public int SpiralMode { get; set; }
        public double ThrToBack { get; set; }
        public double PlateDiameter { get; set; }
        public double? InoculatedVolume { get; set; }
        public double? DilutionFactor { get; set; }
        public double ExcludedFraction { get; set; }
        public double ExcludedFractionFromAutomaticProcess { get; set; }
        public string CapturedImage { get; set; }
        public string ProcessedImage { get; set; }
        public string AutoProcessedImage { get; set; }
        /// <summary>
        /// SaveResult overwrites both times with the moment of saving.
        /// </summary>
        public DateTime CreatedTime { get; set; }
        public DateTime UtcCreatedTime { get; set; }
    }
}
