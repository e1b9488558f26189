using System.Runtime.CompilerServices;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The advanced processing values of the current method (segmentation, clustering and shape
    /// analysis bars), shared by the screens that show them.
    /// </summary>
    public class ctrlSatParameters_MV : ModelView
    {
        /// <summary>
        /// Holds the most recently constructed instance and is null until the first one. Each new
        /// screen replaces it.
        /// </summary>
        public static ctrlSatParameters_MV Instance { get; private set; }

        public ctrlSatParameters_MV(ProcessContext context)
        {
            Context = context;
            Instance = this;
        }

        Method Method { get { return Context.MethodContext.CurrentMethod; } }

        /// <summary>
        /// Sets a value of the method and tells the bindings, when it changed.
        /// </summary>
        void Set(long current, long value, System.Action<long> write, [CallerMemberName] string name = null)
        {
            // An unchanged value is neither written nor notified, which keeps two-way bindings
            // from echoing the same value.
            if (current == value)
                return;
            write(value);
            NotifyPropertyChanged(name);
        }

        public long FlatGradient { get { return Method.FlatGradient; } set { Set(Method.FlatGradient, value, v => Method.FlatGradient = v); } }
        public long CrestConnection { get { return Method.CrestConnection; } set { Set(Method.CrestConnection, value, v => Method.CrestConnection = v); } }
        public long FlatDiff { get { return Method.FlatDiff; } set { Set(Method.FlatDiff, value, v => Method.FlatDiff = v); } }
        public long CtrGradient { get { return Method.CtrGradient; } set { Set(Method.CtrGradient, value, v => Method.CtrGradient = v); } }
        public long CtrAccutance { get { return Method.CtrAccutance; } set { Set(Method.CtrAccutance, value, v => Method.CtrAccutance = v); } }
        public long ThrToBack { get { return Method.ThrToBack; } set { Set(Method.ThrToBack, value, v => Method.ThrToBack = v); } }
        public long ColorThreshold { get { return Method.ColorThreshold; } set { Set(Method.ColorThreshold, value, v => Method.ColorThreshold = v); } }
        public long ChromaWeight { get { return Method.ChromaWeight; } set { Set(Method.ChromaWeight, value, v => Method.ChromaWeight = v); } }
        public long Latitude { get { return Method.Latitude; } set { Set(Method.Latitude, value, v => Method.Latitude = v); } }
        /// <summary>
        /// The value is stored as int, so a value outside the int range does not survive the round
        /// trip.
        /// </summary>
        public long MergeLatitude { get { return Method.MergeLatitude; } set { Set(Method.MergeLatitude, value, v => Method.MergeLatitude = (int)v); } }
        public long Smoothing { get { return Method.smoothing; } set { Set(Method.smoothing, value, v => Method.smoothing = v); } }
        public long ShapeMinDistance { get { return Method.ShapeMinDistance; } set { Set(Method.ShapeMinDistance, value, v => Method.ShapeMinDistance = v); } }
        public long ShapeMaxOverlap { get { return Method.ShapeMaxOverlap; } set { Set(Method.ShapeMaxOverlap, value, v => Method.ShapeMaxOverlap = v); } }
        public long RidgeAngle { get { return Method.RidgeAngle; } set { Set(Method.RidgeAngle, value, v => Method.RidgeAngle = v); } }
        public long MinRelSizeBar { get { return Method.MinRelSizeBar; } set { Set(Method.MinRelSizeBar, value, v => Method.MinRelSizeBar = v); } }
        /// <summary>
        /// The flags are compared as 1 or 0 so that Set can skip an unchanged value.
        /// </summary>
        public bool FillHoles { get { return Method.FillHoles; } set { Set(Method.FillHoles ? 1 : 0, value ? 1 : 0, v => Method.FillHoles = v > 0); } }
        /// <summary>
        /// Any positive stored value reads as true. Writing true over a stored 2 still writes 1 and
        /// notifies.
        /// </summary>
        public bool Backless { get { return Method.Backless > 0; } set { Set(Method.Backless, value ? 1 : 0, v => Method.Backless = v); } }
    }
}
