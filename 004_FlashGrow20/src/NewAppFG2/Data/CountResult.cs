/*
 * Plain holder for one named result class: its marker colour, manual and automatic counts, CFU per
 * ml and counted volumes, and warning and alarm limits, where null means no value is set.
 */
using System.Drawing;

namespace NewAppFG2.Data
{
    public class CountResult
    {
        public string Name { get; set; }
        public Color MarkColor { get; set; }
        public int Count { get; set; }
        public int CountFromAutomaticProcess { get; set; }
        public int Estim { get; set; }
        public double? CFUml { get; set; }
        public double? CFUmlFromAutomaticProcess { get; set; }
        public double? CountVol { get; set; }
        public double? CountVolFromAutomaticProcess { get; set; }
        public long? LowerLimitWarning { get; set; }
        public long? UpperLimitWarning { get; set; }
        public double? CFUWarning { get; set; }
        public double? CFUAlarm { get; set; }
    }
}
