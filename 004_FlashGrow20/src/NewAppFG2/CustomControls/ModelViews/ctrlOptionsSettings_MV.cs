using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The options of the current method: drawing colours and line width, the input values that
    /// a count run may change, manual correction and the plate identifier's auto increment.
    /// </summary>
    public class ctrlOptionsSettings_MV : ModelView
    {
        public ctrlOptionsSettings_MV(ProcessContext context)
        {
            Context = context;
            // The model view relays changes of the current method's result groups to its own
            // bindings.
            Context.MethodContext.PropertyChanged += MethodContext_PropertyChanged;
        }

        void MethodContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two names are relayed, and under the same names.
            if (e.PropertyName == nameof(MethodContext.CurrentResultGroupId) || e.PropertyName == nameof(MethodContext.ExistingResultGroups))
                NotifyPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// This is read on every access, so each property works on whichever method is current at
        /// that moment.
        /// </summary>
        Method Method { get { return Context.MethodContext.CurrentMethod; } }

        /// <summary>
        /// CallerMemberName supplies the calling setter's name, so each property notifies under its
        /// own name.
        /// </summary>
        void Changed([CallerMemberName] string name = null) { NotifyPropertyChanged(name); }

        #region Drawing

        public int PlateLimitsColor { get { return (int)Method.plateLimitsColor; } set { Method.plateLimitsColor = value; Changed(); } }
        public int ImageLimitsColor { get { return (int)Method.imageLimitsColor; } set { Method.imageLimitsColor = value; Changed(); } }
        public int CountedLimitsColor { get { return (int)Method.countedLimitsColor; } set { Method.countedLimitsColor = value; Changed(); } }
        public int SpiralGridColor { get { return (int)Method.SpiralGridColor; } set { Method.SpiralGridColor = value; Changed(); } }
        /// <summary>
        /// The value is shown as decimal and stored as double, converted on each get and set.
        /// </summary>
        public decimal LineThickness { get { return (decimal)Method.lineWidth; } set { Method.lineWidth = (double)value; Changed(); } }

        int SelectColor(int color)
        {
            // A cancelled dialog returns the colour it was given, so the setter still runs and
            // notifies with the same value.
            using (ColorDialog dialog = new ColorDialog { Color = Color.FromArgb(color) })
                return dialog.ShowDialog() == DialogResult.OK ? dialog.Color.ToArgb() : color;
        }

        public void ButtonSelectPlateLimitsColor() { PlateLimitsColor = SelectColor(PlateLimitsColor); }
        public void ButtonSelectImageLimitsColor() { ImageLimitsColor = SelectColor(ImageLimitsColor); }
        public void ButtonSelectCountedLimitsColor() { CountedLimitsColor = SelectColor(CountedLimitsColor); }
        public void ButtonSelectSpiralGridColor() { SpiralGridColor = SelectColor(SpiralGridColor); }

        #endregion

        #region Input values of a count run

        /// <summary>
        /// The bits of Method.inputValues (see Method.translateEnvironmentSettings); 128 is the
        /// smoothing.
        /// </summary>
        bool Flag(long bit) { return (Method.inputValues & bit) != 0; }
        /// <summary>
        /// This sets or clears only the given bit and keeps the others. For example, 5 with 8 set
        /// gives 13, and 5 with 4 cleared gives 1.
        /// </summary>
        void Flag(long bit, bool value, [CallerMemberName] string name = null)
        {
            Method.inputValues = value ? Method.inputValues | bit : Method.inputValues & ~bit;
            NotifyPropertyChanged(name);
        }

        /// <summary>
        /// Each property owns one bit (1, 2, 4 … 128), so no two properties may share a bit.
        /// </summary>
        public bool EnableResultsGroup { get { return Flag(1); } set { Flag(1, value); } }
        public bool EnableSpiralMode { get { return Flag(2); } set { Flag(2, value); } }
        public bool EnableInoculatedVolume { get { return Flag(4); } set { Flag(4, value); } }
        public bool EnableDilutionFactor { get { return Flag(8); } set { Flag(8, value); } }
        public bool EnableThresholdToBackground { get { return Flag(16); } set { Flag(16, value); } }
        public bool EnableMinDiameter { get { return Flag(32); } set { Flag(32, value); } }
        public bool EnablePlateDiameter { get { return Flag(64); } set { Flag(64, value); } }
        public bool EnableSmoothing { get { return Flag(128); } set { Flag(128, value); } }

        /// <summary>
        /// Any positive stored value reads as true, and writing stores only 1 or 0.
        /// </summary>
        public bool ManualCorrection { get { return Method.manualCorrection > 0; } set { Method.manualCorrection = value ? 1 : 0; Changed(); } }
        public bool AutoInc { get { return Method.autoInc > 0; } set { Method.autoInc = value ? 1 : 0; Changed(); } }

        public List<SpiralMode> ExistingSpiralMode { get { return Context.MethodContext.ExistingSpiralMode; } }
        public List<ResultsGroup> ExistingResultGroups { get { return Context.MethodContext.ExistingResultGroups; } }

        public ResultsGroup SelectedResultGroup
        {
            get { return Method.resultsGroup; }
            // The selection goes through the method context by id. A null value throws on
            // value.id.
            set { Context.MethodContext.CurrentResultGroupId = (int)value.id; Changed(); }
        }

        public SpiralMode SelectedSpiralMode
        {
            get { return Method.spiralMode; }
            // CurrentInoculatedVolume is notified as well, so its bindings re-read it after a mode
            // change.
            set { Context.MethodContext.CurrentInoculationMode = (int)value.id; Changed(); NotifyPropertyChanged(nameof(CurrentInoculatedVolume)); }
        }

        public double? CurrentDilutionFactor { get { return Context.MethodContext.CurrentDilutionFactor; } set { Context.MethodContext.CurrentDilutionFactor = value; Changed(); } }
        public double? CurrentInoculatedVolume { get { return Method.inoculatedVolume; } set { Method.inoculatedVolume = value; Changed(); } }

        #endregion
    }
}
