/*
 * Holds one colony class result that belongs to a count run; ResultsWriter.SaveResult inserts it
 * into the ColonyClassRun table and gives it a new id when Id is negative.
 */
namespace NewAppFG2.Data
{
    public class ColonyClassRun
    {
        public int Id { get; set; }
        /// <summary>
        /// SaveResult writes the parent run's Id into this column and does not read this property.
        /// </summary>
        public int ColonyCountRun { get; set; }
        public int ColonyClassSettings { get; set; }
        public double? CountedVolume { get; set; }
        public double? CountedVolumeFromAutomaticProcess { get; set; }
        public double Count { get; set; }
        public double CountFromAutomaticProcess { get; set; }
        public int ResultsGroup { get; set; }
        public double? CFUml { get; set; }
        public double? CFUmlFromAutomaticProcess { get; set; }
        public double MinDiameter { get; set; }
        public double MaxDiameter { get; set; }
    }
}
