/*
 * Holds one colony counting setting: name, colour and shape parameters, diameter bounds, count
 * limits and CFU thresholds. Most settable properties store into a backing field and then raise
 * PropertyChanged through NotifyPropertyChanged, which takes the property name from the calling
 * setter, so bound views learn of the change. Plain auto-properties such as comment, MarkColor,
 * shapeStyleName and StoredMinDiameter change without any event. ToString writes the settings as a
 * JSON-style object in which every value is quoted as text.
 */
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace FlashGrow20.Data
{
    public class Colony : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields exist only for the properties that raise change notifications; every
        /// other property is an auto-property with no event.
        /// </summary>
        private string _name;
        private string _blobColors;
        private string _keptBlobColors;
        private int _countMode;
        private double _minDiameter;
        private double _maxDiameter;
        private long? _lowerLimit;
        private long? _upperLimit;
        private double? _cfuWarning;
        private double? _cfuAlarm;

        //-------------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        //-------------------------------------------------------------------------
        public int id { get; set; }
        public string name
        {
            get 
            { 
                return _name; 
            }
            set 
            { 
                _name = value;
                NotifyPropertyChanged();
            }
        }
        public string comment { get; set; }
        public long MarkColor { get; set; }

        public string BlobColors
        {
            get
            {
                return _blobColors;
            }
            set
            {
                _blobColors = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Raises no event under its own name: setting it also overwrites BlobColors, so listeners
        /// receive a change for "BlobColors", never for "KeptBlobColors". Both fields then hold the
        /// same string until BlobColors is set on its own.
        /// </summary>
        public string KeptBlobColors
        {
            get
            {
                return _keptBlobColors;
            }
            set
            {
                _keptBlobColors = value;
                BlobColors = value;    // to trigger attach event
            }
        }
        
        public int CountMode
        {
            get { return _countMode; }
            set
            {
                _countMode = value;
                NotifyPropertyChanged();
            }
        }
        
        public string shapeStyleName { get; set; }

        public double minDiameter
        {
            get { return _minDiameter; }
            set
            {
                _minDiameter = value;
                NotifyPropertyChanged();
            }
        }
       
        /// <summary>
        /// Has no change event; ToString writes it beside minDiameter as stored_min_diameter.
        /// </summary>
        public double StoredMinDiameter { get; set; }

        public double maxDiameter
        {
            get { return _maxDiameter; }
            set
            {
                _maxDiameter = value;
                NotifyPropertyChanged();
            }
        }

        public long? LowerLimit
        {
            get { return _lowerLimit; }
            set
            {
                _lowerLimit = value;
                NotifyPropertyChanged();
            }
        }
        
        public long? UpperLimit
        {
            get { return _upperLimit; }
            set
            {
                _upperLimit = value;
                NotifyPropertyChanged();
            }
        }
        public double? CFUWarning
        {
            get { return _cfuWarning; }
            set
            {
                _cfuWarning = value;
                NotifyPropertyChanged();
            }
        }

        public double? CFUAlarm
        {
            get { return _cfuAlarm; }
            set
            {
                _cfuAlarm = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// PreviousVersion, CreatedBy and IdxCountResult, like id, are not written by ToString.
        /// </summary>
        public long? PreviousVersion { get; set; }
        public int CreatedBy { get; set; }
        public int IdxCountResult { get; set; }

        //-------------------------------------------------------------------------
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // With no subscribers the event is null and nothing happens. The CallerMemberName
            // default lets each setter call this with no argument and still pass its own property
            // name; for example, the CountMode setter raises "CountMode".
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
       
        //-------------------------------------------------------------------------
        public override string ToString()
        {
            // Builds the object by hand. Keys are fixed snake_case names, every value is wrapped
            // in quotes even when numeric, and text is inserted as is, so a null string shows as
            // "" because concatenating null yields an empty string.
            StringBuilder SB = new StringBuilder();
            SB.Append("{");
            SB.Append("\"" + "name" + "\"" + ":" + "\"" + name + "\"" + ",");
            SB.Append("\"" + "comment" + "\"" + ":" + "\"" + comment + "\"" + ",");
            // Numbers use ToString with no format argument, so the current culture decides details
            // such as the decimal separator of the diameters.
            SB.Append("\"" + "mark_color" + "\"" + ":" + "\"" + MarkColor.ToString() + "\"" + ",");
            SB.Append("\"" + "blob_colors" + "\"" + ":" + "\"" + BlobColors + "\"" + ",");
            SB.Append("\"" + "kept_blob_colors" + "\"" + ":" + "\"" + KeptBlobColors + "\"" + ",");
            SB.Append("\"" + "count_mode" + "\"" + ":" + "\"" + CountMode.ToString() + "\"" + ",");
            SB.Append("\"" + "shape_style_name" + "\"" + ":" + "\"" + shapeStyleName + "\"" + ",");
            SB.Append("\"" + "min_diameter" + "\"" + ":" + "\"" + minDiameter.ToString() + "\"" + ",");
            SB.Append("\"" + "stored_min_diameter" + "\"" + ":" + "\"" + StoredMinDiameter.ToString() + "\"" + ",");
            SB.Append("\"" + "max_diameter" + "\"" + ":" + "\"" + maxDiameter.ToString() + "\"" + ",");
            // A nullable with no value prints as an empty string, giving "lower_limit":"" when
            // LowerLimit is null; the same holds for the three pairs below.
            SB.Append("\"" + "lower_limit" + "\"" + ":" + "\"" + LowerLimit.ToString() + "\"" + ",");
            SB.Append("\"" + "upper_limit" + "\"" + ":" + "\"" + UpperLimit.ToString() + "\"" + ",");
            SB.Append("\"" + "cfu_warning" + "\"" + ":" + "\"" + CFUWarning.ToString() + "\"" + ",");
            // The last pair has no trailing comma, so the closing brace follows the final value
            // directly.
            SB.Append("\"" + "cfu_alarm" + "\"" + ":" + "\"" + CFUAlarm.ToString() + "\"");
            SB.Append("}");

            return SB.ToString(); 
        }
    }
}
