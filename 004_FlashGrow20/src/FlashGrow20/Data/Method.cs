/*
 * Holds one set of plate-imaging and colony-counting settings and tells observers through
 * Subject<Method> when most of them change. Nearly every property setter stores its value and then
 * calls NotifyObservers(this). AbsoluteMinDiameter and plateDiameter have extra logic: the first
 * derives and caches a minimum from the colony classes, and the second keeps the image diameter in
 * step with the plate diameter. ToString writes the settings as a JSON-style fragment, and
 * CompareTo counts how many of five key settings differ. A static helper turns a bit mask into
 * named flags, and small data classes at the end describe the lookup values the settings refer to.
 */
using FlashGrow20;
using FlashGrow20.CommonTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FlashGrow20.Data
{
    /// <summary>
    /// CompareTo returns a count of differences from 0 to 5, not a sign, so 0 means only that the
    /// five compared settings match.
    /// </summary>
    public class Method : Subject<Method>, IComparable<Method>
    {
        /// <summary>
        /// Starts at -1, and unlike most settings below, its setter does not notify observers.
        /// </summary>
        private int _id = -1;
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _name;
        private String _description;
        private double _exposureTime;
        private LightingMode _lightingMode;
        private ImageResolution _imageResolution;
        /// <summary>
        /// Explicitly zero, so the first plateDiameter assignment measures the image gap against a
        /// plate diameter of 0.
        /// </summary>
        private double _plateDiameter = 0;
        private double _imageDiameter;
        private double _offsetX;
        private double _offsetY;
        private long _smoothing;
        private long _flatGradient;
        private long _crestConnection;
        private long _flatDiff;
        private long _ctrGradient;
        private long _ctrAccutance;
        private long _thrToBack;
        private long _colorThreshold;
        private long _chromaWeight;
        private long _latitude;
        private long _shapeMinDistance;
        private long _shapeMaxOverlap;
        private long _shapeMode;
        private long _ridgeAngle;
        private int _mergeLatitude;
        private long _minRelSizeBar;
        private long _backless;
        private ResultsGroup _resultsGroup;
        private SpiralMode _spiralMode;
        private Nullable<double> _inoculatedVolume;
        private Nullable<double> _dilutionFactor;
        private double _lineWidth;
        private long _plateLimitsColor;
        private long _imageLimitsColor;
        private long _countedLimitsColor;
        private long _SpiralGridColor;
        private long _inputValues;
        private long _manualCorrection;
        private long _autoInc;
        private ColonyClassSettings _colonyClassSettings;
        private bool _fillHoles;

        /// <summary>
        /// Getter lazily finds the smallest minDiameter across colonyClassSettings.Colonies and
        /// caches it; for colonies with 3.5, 2.0 and 4.0 it caches and returns 2.0. Nothing here
        /// clears the cache when colonies change. colonyClassSettings must be non-null or the loop
        /// throws.
        /// </summary>
        public double AbsoluteMinDiameter
        {
            get
            {
                if (_absoluteMinDiameter is null)
                {
                    // If Colonies is empty the cache stays null and 0 is returned below.
                    foreach(Colony colony in colonyClassSettings.Colonies)
                    {
                        // The first colony seeds the cache, and after that only a smaller value
                        // replaces it.
                        if(_absoluteMinDiameter is null)
                        {
                            _absoluteMinDiameter = colony.minDiameter;
                        }
                        else if(_absoluteMinDiameter.Value > colony.minDiameter)
                        {
                            _absoluteMinDiameter = colony.minDiameter;
                        }
                    }
                }
                return _absoluteMinDiameter.GetValueOrDefault();
            }
            set
            {
                // The setter caches the value directly and does not notify observers. Afterwards
                // the getter returns this value even when some colonies end up with a larger
                // minDiameter.
                _absoluteMinDiameter = value;
                foreach (Colony colony in colonyClassSettings.Colonies)
                {
                    // Each colony gets the larger of the new value and its StoredMinDiameter. With
                    // value 2.0, a colony storing 3.0 keeps 3.0 and one storing 1.0 gets 2.0.
                    colony.minDiameter = _absoluteMinDiameter.Value;
                    if (colony.StoredMinDiameter > _absoluteMinDiameter)
                    {
                        colony.minDiameter = colony.StoredMinDiameter;
                    }
                }
            }
        }
        /// <summary>
        /// Null means the minimum has not been computed or set yet.
        /// </summary>
        private Nullable<double> _absoluteMinDiameter;

        /// <summary>
        /// These setters notify even when the new value equals the old one, so assigning the same
        /// value still triggers observers.
        /// </summary>
        public string name
        {
            get { return _name; }
            set { _name = value; NotifyObservers(this); }
        }
        public String description
        {
            get { return _description; }
            set { _description = value; NotifyObservers(this); }
        }
        public double exposureTime
        {
            get { return _exposureTime; }
            set { _exposureTime = value; NotifyObservers(this); }
        }
        public LightingMode lightingMode
        {
            get { return _lightingMode; }
            set { _lightingMode = value; NotifyObservers(this); }
        }
        public ImageResolution imageResolution
        {
            get { return _imageResolution; }
            set { _imageResolution = value; NotifyObservers(this); }
        }
        public double plateDiameter
        {
            get { return _plateDiameter; }
            set
            {
                // The gap between the old plate and image diameters is taken before clamping so it
                // can be kept. Plate 90 with image 80 gives a gap of 10.
                double newImageDiameter = _plateDiameter - imageDiameter;

                // Clamps to the range 0..100. Setting 120 stores 100, and by the gap above the
                // image becomes 90.
                if (value > 100)
                {
                    value = 100;
                }
                if (value < 0)
                {
                    value = 0;
                }
                _plateDiameter = value;

                // Assigning imageDiameter notifies once more, so one plateDiameter change reaches
                // observers twice. A gap larger than the new plate gives a negative image
                // diameter: gap 10 and plate 5 give -5.
                imageDiameter = plateDiameter - newImageDiameter;
                NotifyObservers(this);
            }
        }
        public double imageDiameter
        {
            get { return _imageDiameter; }
            // No clamping here, unlike plateDiameter.
            set { _imageDiameter = value; NotifyObservers(this); }
        }
        public double offsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; NotifyObservers(this); }
        }
        public double offsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; NotifyObservers(this); }
        }
        public long smoothing
        {
            get { return _smoothing; }
            set { _smoothing = value; NotifyObservers(this); }
        }
        public long FlatGradient
        {
            get { return _flatGradient; }
            set { _flatGradient = value; NotifyObservers(this); }
        }
        public long CrestConnection
        {
            get { return _crestConnection; }
            set { _crestConnection = value; NotifyObservers(this); }
        }
        public long FlatDiff
        {
            get { return _flatDiff; }
            set { _flatDiff = value; NotifyObservers(this); }
        }
        public long CtrGradient
        {
            get { return _ctrGradient; }
            set { _ctrGradient = value; NotifyObservers(this); }
        }
        public long CtrAccutance
        {
            get { return _ctrAccutance; }
            set { _ctrAccutance = value; NotifyObservers(this); }
        }
        public long ThrToBack
        {
            get { return _thrToBack; }
            set { _thrToBack = value; NotifyObservers(this); }
        }
        /// <summary>
        /// This and StoredPlateDiameter are plain auto-properties, so changing them does not notify
        /// observers.
        /// </summary>
        public long StoredThrToBack
        {
            get; set;
        }
        public double StoredPlateDiameter
        {
            get; set;
        }

        public long ColorThreshold
        {
            get { return _colorThreshold; }
            set { _colorThreshold = value; NotifyObservers(this); }
        }
        public long ChromaWeight
        {
            get { return _chromaWeight; }
            set { _chromaWeight = value; NotifyObservers(this); }
        }
        public long Latitude
        {
            get { return _latitude; }
            set { _latitude = value; NotifyObservers(this); }
        }
        public long ShapeMinDistance
        {
            get { return _shapeMinDistance; }
            set { _shapeMinDistance = value; NotifyObservers(this); }
        }
        public long ShapeMaxOverlap
        {
            get { return _shapeMaxOverlap; }
            set { _shapeMaxOverlap = value; NotifyObservers(this); }
        }
        public long ShapeMode
        {
            get { return _shapeMode; }
            set { _shapeMode = value; NotifyObservers(this); }
        }
        public long RidgeAngle
        {
            get { return _ridgeAngle; }
            set { _ridgeAngle = value; NotifyObservers(this); }
        }
        public int MergeLatitude
        {
            get { return _mergeLatitude; }
            set { _mergeLatitude = value; NotifyObservers(this); }
        }
        public long MinRelSizeBar
        {
            get { return _minRelSizeBar; }
            set { _minRelSizeBar = value; NotifyObservers(this); }
        }
        public long Backless
        {
            get { return _backless; }
            set { _backless = value; NotifyObservers(this); }
        }
        public ResultsGroup resultsGroup
        {
            get { return _resultsGroup; }
            set { _resultsGroup = value; NotifyObservers(this); }
        }
        public SpiralMode spiralMode
        {
            get { return _spiralMode; }
            set { _spiralMode = value; NotifyObservers(this); }
        }
        public Nullable<double> inoculatedVolume
        {
            get { return _inoculatedVolume; }
            set { _inoculatedVolume = value; NotifyObservers(this); }
        }
        public Nullable<double> dilutionFactor
        {
            get { return _dilutionFactor; }
            set { _dilutionFactor = value; NotifyObservers(this); }
        }
        public double lineWidth
        {
            get { return _lineWidth; }
            set { _lineWidth = value; NotifyObservers(this); }
        }
        public long plateLimitsColor
        {
            get { return _plateLimitsColor; }
            set { _plateLimitsColor = value; NotifyObservers(this); }
        }
        public long imageLimitsColor
        {
            get { return _imageLimitsColor; }
            set { _imageLimitsColor = value; NotifyObservers(this); }
        }
        public long countedLimitsColor
        {
            get { return _countedLimitsColor; }
            set { _countedLimitsColor = value; NotifyObservers(this); }
        }
        public long SpiralGridColor
        {
            get { return _SpiralGridColor; }
            set { _SpiralGridColor = value; NotifyObservers(this); }
        }
        public long inputValues
        {
            get { return _inputValues; }
            set { _inputValues = value; NotifyObservers(this); }
        }
        public long manualCorrection
        {
            get { return _manualCorrection; }
            set { _manualCorrection = value; NotifyObservers(this); }
        }
        public long autoInc
        {
            get { return _autoInc; }
            set { _autoInc = value; NotifyObservers(this); }
        }
        public ColonyClassSettings colonyClassSettings
        {
            get { return _colonyClassSettings; }
            set { _colonyClassSettings = value; NotifyObservers(this); }
        }
        /// <summary>
        /// These three record fields are plain auto-properties without notification.
        /// PreviousVersion stays null until it is assigned.
        /// </summary>
        public long? PreviousVersion { get; set; } = null;
        public long CreatedBy { get; set; }
        public string ReasonForChange { get; set; }
        /// <summary>
        /// Maps each of the seven low bits to a named flag that is true when the bit is set. Bits
        /// above 64 are ignored. For 37 (32+4+1), ResultsGroup, InoculatedVolume and AbsMinDiameter
        /// are true and the other four are false.
        /// </summary>
        public static Dictionary<string, bool> translateEnvironmentSettings(long compactInputValues)
        {
            var ret = new Dictionary<string, bool>
            {
                { "ResultsGroup", (compactInputValues & 1) != 0 },
                { "SpiralMode", (compactInputValues & 2) != 0 },
                { "InoculatedVolume", (compactInputValues & 4) != 0 },
                { "DilutionFactor", (compactInputValues & 8) != 0 },
                { "ThrToBack", (compactInputValues & 16) != 0 },
                { "AbsMinDiameter", (compactInputValues & 32) != 0 },
                { "PlateDiameter", (compactInputValues & 64) != 0 }
            };
            return ret;
        }

        public bool FillHoles
        {
            get { return _fillHoles; }
            set { _fillHoles = value; NotifyObservers(this); }
        }

        public override string ToString()
        {
            // The text starts with a "method": key rather than an opening brace, so it is a
            // fragment for embedding in a larger object. Every value is written as a quoted
            // string, each line ends in CRLF, and numbers use the current culture's formatting.
            StringBuilder sb = new StringBuilder();
            sb.Append("\t\"method\":{").Append("\r\n");
            sb.Append("\t\t\"name\":\"" + name + "\",").Append("\r\n");
            sb.Append("\t\t\"expossure_time\":\"" + exposureTime.ToString() + "\",").Append("\r\n");
            // lightingMode, imageResolution, resultsGroup, spiralMode and colonyClassSettings must
            // all be non-null here or the method throws.
            sb.Append("\t\t\"lighting_mode\":\"" + lightingMode.name + "\",").Append("\r\n");
            // The resolution is written as width x height, for example "1024x768".
            sb.Append("\t\t\"image_resolution\":\"" + imageResolution.width.ToString() + "x" + imageResolution.height.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"plate_diameter\":\"" + plateDiameter.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"image_diameter\":\"" + imageDiameter.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"fill_holes\":\"" + FillHoles.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"offset_x\":\"" + offsetX.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"offset_y\":\"" + offsetY.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"smoothing\":\"" + smoothing.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"flat_gradient\":\"" + FlatGradient.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"crest_connection\":\"" + CrestConnection.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"flat_diff\":\"" + FlatDiff.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"ctr_gradient\":\"" + CtrGradient.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"ctr_accutance\":\"" + CtrAccutance.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"thr_to_back\":\"" + ThrToBack.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"color_threshold\":\"" + ColorThreshold.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"chroma_weight\":\"" + ChromaWeight.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"latitude\":\"" + Latitude.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"shape_min_distance\":\"" + ShapeMinDistance.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"shape_max_overlap\":\"" + ShapeMaxOverlap.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"shape_mode\":\"" + ShapeMode.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"ridge_angle\":\"" + RidgeAngle.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"merge_latitude\":\"" + MergeLatitude.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"min_rel_size_bar\":\"" + MinRelSizeBar.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"backless\":\"" + Backless.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"results_group\":\"" + resultsGroup.name + "\",").Append("\r\n");
            sb.Append("\t\t\"spiral_mode\":\"" + spiralMode.name + "\",").Append("\r\n");
            // A null nullable prints as an empty string, so an unset volume or dilution factor
            // gives "".
            sb.Append("\t\t\"inoculated_volume\":\"" + inoculatedVolume.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"dilution_factor\":\"" + dilutionFactor.ToString() + "\",").Append("\r\n");
            sb.Append("\t\t\"auto_increment\":\"" + autoInc.ToString() + "\",").Append("\r\n");
            // This is the last entry, so it has no trailing comma. Its value is whatever
            // ColonyClassSettings.ToString produces, inserted without quotes.
            sb.Append("\t\t\"colony_classes\":" + colonyClassSettings.ToString()).Append("\r\n");
            sb.Append("\t}").Append("\r\n");
            return sb.ToString();
        }

        public int CompareTo(Method other)
        {
            // Each differing field adds one, and the checks are symmetric in this and other. If
            // other differs only in dilution factor and plate diameter, the result is 2. other and
            // its group and mode objects must be non-null.
            int changes = 0;

            // Groups are compared by id, not by reference, so separate objects with the same id
            // count as equal.
            if (other.resultsGroup.id != resultsGroup.id)
            {
                changes++;
            }
            // On nullable doubles two nulls count as equal, and null against any value counts as a
            // change.
            if (other.inoculatedVolume != inoculatedVolume)
            {
                changes++;
            }
            if (other.dilutionFactor != dilutionFactor)
            {
                changes++;
            }
            // Like the results group, spiral modes are matched by id only.
            if (other.spiralMode.id != spiralMode.id)
            {
                changes++;
            }
            // The stored plate diameter is already clamped, so 120 and 100 assigned on two methods
            // compare equal.
            if (other.plateDiameter !=plateDiameter)
            {
                changes++;
            }
            return changes;
        }
    }
    /// <summary>
    /// ToString in Method writes only name.
    /// </summary>
    public class LightingMode
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Method.ToString writes only width and height, as "WxH".
    /// </summary>
    public class ImageResolution
    {
        public long id { get; set; }
        public string name { get; set; }
        public long width { get; set; }
        public long height { get; set; }
    }

    /// <summary>
    /// Method.CompareTo reads id and Method.ToString reads name.
    /// </summary>
    public class ResultsGroup
    {
        public long id { get; set; }
        public string name { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// Method reads only id, in CompareTo, and name, in ToString. The volumes and LimCount are
    /// nullable and may be unset.
    /// </summary>
    public class SpiralMode
    {
        public long id { get; set; }
        public string name { get; set; }
        public string comments { get; set; }
        public Nullable<double> volume1 { get; set; }
        public Nullable<double> volume2 { get; set; }
        public Nullable<double> volume3 { get; set; }
        public Nullable<double> volume4 { get; set; }
        public Nullable<double> volume5 { get; set; }
        public Nullable<double> volume6 { get; set; }
        public Nullable<long> LimCount { get; set; }
    }
}
