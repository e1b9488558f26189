using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FlashGrow20;
using FlashGrow20.Data;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The colony count screen: the plate's identifier and input values, the count (play), the
    /// manual corrections, and saving or discarding the result.
    /// </summary>
    public class ctrlColonyCount_MV : ModelView
    {
        bool isPlateIdConfirmEnabled, isPlateIdConfirmed, isPlateIdValid, isPlayEnabled, colonyCountInteraction, validAreaInteraction;

        public ctrlColonyCount_MV(ProcessContext context)
        {
            Context = context;
            // Plate and method values are read straight from the contexts, so the bindings refresh
            // from their change events.
            Context.PropertyChanged += Context_PropertyChanged;
            Context.MethodContext.PropertyChanged += MethodContext_PropertyChanged;
        }

        void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProcessContext.CountResults))
            {
                // The name is raised as a plain string because this class has no CountResults
                // property. The excluded fraction and the accept/discard state both depend on the
                // results.
                NotifyPropertyChanged("CountResults");
                NotifyPropertyChanged(nameof(ExcludedFraction));
                NotifyPropertyChanged(nameof(NoResultToAcceptOrDiscard));
            }
        }

        void MethodContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(MethodContext.PlateId):
                    NotifyPropertyChanged(nameof(PlateId));
                    break;
                case nameof(MethodContext.Comments):
                    NotifyPropertyChanged(nameof(Comments));
                    break;
                case nameof(MethodContext.IsReprocessed):
                    NotifyPropertyChanged(nameof(MethodContext.IsReprocessed));
                    break;
                // Another model view, a command or a dialog may change the plate's values: each
                // screen's boxes follow them here.
                case nameof(MethodContext.CurrentDilutionFactor):
                case nameof(MethodContext.CurrentInoculatedVolume):
                    NotifyPropertyChanged(e.PropertyName);
                    break;
                // The inoculation mode decides whether the volume box is shown and which volume
                // applies.
                case nameof(MethodContext.CurrentInoculationMode):
                    foreach (string name in new[] { nameof(SpiralModeSelectedItem), nameof(CurrentInoculatedVolume), nameof(DilutionFactorIsVisible), nameof(InoculatedVolumeIsVisible) })
                        NotifyPropertyChanged(name);
                    break;
                // Every property that reads Method must be listed here, or its binding keeps the
                // old method's value.
                case nameof(MethodContext.CurrentMethod):
                    foreach (string name in new[] { nameof(MethodSelectedItem), nameof(MethodDescription), nameof(SelectedResultGroup), nameof(SpiralModeSelectedItem),
                        nameof(CurrentDilutionFactor), nameof(CurrentInoculatedVolume), nameof(PlateDiameter), nameof(ThrToBack), nameof(Smoothing),
                        nameof(DilutionFactorIsVisible), nameof(InoculatedVolumeIsVisible), nameof(InputValue_Resultsgroup), nameof(InputValue_SpiralMode),
                        nameof(InputValue_DilutionFactor), nameof(InputValue_InoculatedVolume), nameof(InputValue_PlateDiameter), nameof(InputValue_Smoothing),
                        nameof(InputValue_ThresholdToBackground), nameof(InputValue_MinDiameter), nameof(CurrentColonyClassMarkColor), nameof(ManualCorrection) })
                        NotifyPropertyChanged(name);
                    break;
            }
        }

        Method Method { get { return Context.MethodContext.CurrentMethod; } }

        #region Plate

        public string PlateId
        {
            get { return Context.MethodContext.PlateId; }
            // Only a different value is written, so the method context raises nothing for an
            // unchanged one.
            set { if (Context.MethodContext.PlateId != value) Context.MethodContext.PlateId = value; }
        }

        public string Comments
        {
            get { return Context.MethodContext.Comments; }
            set { if (Context.MethodContext.Comments != value) Context.MethodContext.Comments = value; }
        }

        public bool IsPlateIdValid
        {
            get { return isPlateIdValid; }
            set
            {
                // Both colours derive from this flag and are raised with it.
                isPlateIdValid = value;
                NotifyPropertyChanged(nameof(IsPlateIdValid));
                NotifyPropertyChanged(nameof(LabelPlateIdColor));
                NotifyPropertyChanged(nameof(TxtPlateIdentifierBackgroundColor));
            }
        }

        public Color LabelPlateIdColor { get { return isPlateIdValid ? SystemColors.ControlText : Color.Red; } }
        public Color TxtPlateIdentifierBackgroundColor { get { return isPlateIdValid ? SystemColors.Window : Color.LightPink; } }

        public bool IsPlateIdConfirmEnabled { get { return isPlateIdConfirmEnabled; } set { isPlateIdConfirmEnabled = value; NotifyPropertyChanged(nameof(IsPlateIdConfirmEnabled)); } }

        /// <summary>
        /// Confirming the plate of a worksheet allows the count.
        /// </summary>
        public bool IsPlateIdConfirmed
        {
            get { return isPlateIdConfirmed; }
            set
            {
                isPlateIdConfirmed = value;
                NotifyPropertyChanged(nameof(IsPlateIdConfirmed));
                // Confirming enables play; clearing the confirmation does not disable it.
                if (value)
                    IsPlayEnabled = true;
            }
        }

        public bool IsPlayEnabled { get { return isPlayEnabled; } set { isPlayEnabled = value; NotifyPropertyChanged(nameof(IsPlayEnabled)); } }

        public bool NoResultToAcceptOrDiscard { get { return !Context.PlateOperation.ResultValid; } }

        public int CtrlLeft { get; set; }
        public int CtrlTop { get; set; }

        #endregion

        #region Method and input values

        public List<Method> ExistingCountSettings { get { return Context.MethodContext.ExistingCountSettings; } }
        public List<SpiralMode> ExistingSpiralMode { get { return Context.MethodContext.ExistingSpiralMode; } }

        public int MethodSelectedItem
        {
            get { return Method.Id; }
            set
            {
                // An unchanged Id is ignored, so rebinding does not reload the method or process
                // the plate again.
                if (value == Method.Id)
                    return;
                Context.MethodContext.SetCurrentMethodById(value);
                // Processes again from the scaled map step so the shown result uses the new
                // method's settings.
                Context.RefreshOperation(PlateOperation.PrcStep.ScaledMap);
            }
        }

        public string MethodDescription { get { return Method.description; } }

        public long SelectedResultGroup
        {
            get { return Method.resultsGroup.id; }
            set
            {
                if (value == Method.resultsGroup.id)
                    return;
                // Ids are narrowed to int here.
                Context.MethodContext.CurrentResultGroupId = (int)value;
                NotifyPropertyChanged(nameof(SelectedResultGroup));
            }
        }

        public long SpiralModeSelectedItem
        {
            get { return Method.spiralMode.id; }
            set
            {
                if (value == Method.spiralMode.id)
                    return;
                // Nothing is raised here; the method context's CurrentInoculationMode change
                // reaches the handler, which raises the dependent names.
                Context.MethodContext.CurrentInoculationMode = (int)value;
            }
        }

        public double? CurrentDilutionFactor
        {
            get { return Context.MethodContext.CurrentDilutionFactor; }
            set
            {
                if (value == Context.MethodContext.CurrentDilutionFactor)
                    return;
                // Raised through the CurrentDilutionFactor case of the method context handler.
                Context.MethodContext.CurrentDilutionFactor = value;
            }
        }

        public double? CurrentInoculatedVolume
        {
            get { return Method.inoculatedVolume; }
            set
            {
                if (value == Method.inoculatedVolume)
                    return;
                Context.MethodContext.CurrentInoculatedVolume = value;
            }
        }

        /// <summary>
        /// The inoculated volume is typed for spread plates (mode 0) and total counts (mode 22);
        /// a spiral mode brings its own. The dilution factor applies to every mode.
        /// </summary>
        public bool InoculatedVolumeIsVisible { get { return Method.spiralMode.id == 0 || Method.spiralMode.id == 22; } }
        public bool DilutionFactorIsVisible { get { return true; } }

        public double PlateDiameter
        {
            get { return Method.plateDiameter; }
            set
            {
                if (value == Method.plateDiameter)
                    return;
                // Written to both the method and the shared value source, so the next processing
                // uses it. Only the method held in memory changes, and ButtonReload brings back
                // the stored value.
                Method.plateDiameter = value;
                PlateOperation.vs.mmPlateDiam = (float)value;
                NotifyPropertyChanged(nameof(PlateDiameter));
            }
        }

        public long ThrToBack
        {
            get { return Method.ThrToBack; }
            set
            {
                if (value == Method.ThrToBack)
                    return;
                // Changes only the method held in memory; ButtonReload brings back the stored
                // value.
                Method.ThrToBack = value;
                NotifyPropertyChanged(nameof(ThrToBack));
            }
        }

        public long Smoothing
        {
            get { return Method.smoothing; }
            set
            {
                if (value == Method.smoothing)
                    return;
                Method.smoothing = value;
                NotifyPropertyChanged(nameof(Smoothing));
            }
        }

        public int CurrentColonyClassMarkColor
        {
            get { return Context.MethodContext.ColonyClassMarkColor; }
            set
            {
                if (value == Context.MethodContext.ColonyClassMarkColor)
                    return;
                Context.MethodContext.ColonyClassMarkColor = value;
                NotifyPropertyChanged(nameof(CurrentColonyClassMarkColor));
            }
        }

        /// <summary>
        /// The names must match the keys that translateEnvironmentSettings gives.
        /// </summary>
        bool Input(string name) { return Method.translateEnvironmentSettings(Method.inputValues)[name]; }
        public bool InputValue_Resultsgroup { get { return Input("ResultsGroup"); } }
        public bool InputValue_SpiralMode { get { return Input("SpiralMode"); } }
        public bool InputValue_InoculatedVolume { get { return Input("InoculatedVolume"); } }
        public bool InputValue_DilutionFactor { get { return Input("DilutionFactor"); } }
        public bool InputValue_ThresholdToBackground { get { return Input("ThrToBack"); } }
        public bool InputValue_MinDiameter { get { return Input("AbsMinDiameter"); } }
        public bool InputValue_PlateDiameter { get { return Input("PlateDiameter"); } }
        /// <summary>
        /// Read straight from bit 128 of inputValues. For example, 130 has the bit set and gives
        /// true, while 127 gives false.
        /// </summary>
        public bool InputValue_Smoothing { get { return (Method.inputValues & 128) != 0; } }

        #endregion

        #region Results and manual corrections

        /// <summary>
        /// The empty setter allows a two-way binding; the value always comes from the context.
        /// </summary>
        public float ExcludedFraction { get { return Context.ExcludedFraction; } set { } }

        public int SelectedColonyCountResult { get; set; }
        public DialogTools.RowBox HighlitedRowBox { get; set; }

        /// <summary>
        /// The method allows correcting the count by hand.
        /// </summary>
        public bool ManualCorrection { get { return Method.manualCorrection > 0; } }

        /// <summary>
        /// Adding or removing colonies of the selected result's class on the processed image.
        /// </summary>
        public bool ColonyCountInteraction
        {
            get { return colonyCountInteraction; }
            set
            {
                // The two interactions exclude each other. The flag takes the result of
                // EnableInteraction, so it stays false when the interaction could not be enabled.
                if (value)
                {
                    validAreaInteraction = false;
                    NotifyPropertyChanged(nameof(ValidAreaInteraction));
                    value = Context.PlateOperation.EnableInteraction(PlateOperation.ImageInteraction.ColonyCount, SelectedColonyCountResult);
                }
                else if (colonyCountInteraction)
                    Context.PlateOperation.DisableInteraction();
                colonyCountInteraction = value;
                NotifyPropertyChanged(nameof(ColonyCountInteraction));
            }
        }

        /// <summary>
        /// Moving or resizing the valid area, and adding or removing areas of it.
        /// </summary>
        public bool ValidAreaInteraction
        {
            get { return validAreaInteraction; }
            set
            {
                if (value)
                {
                    colonyCountInteraction = false;
                    NotifyPropertyChanged(nameof(ColonyCountInteraction));
                    value = Context.PlateOperation.EnableInteraction(PlateOperation.ImageInteraction.ValidArea, null);
                }
                else if (validAreaInteraction)
                    Context.PlateOperation.DisableInteraction();
                validAreaInteraction = value;
                NotifyPropertyChanged(nameof(ValidAreaInteraction));
            }
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Captures the plate and counts it. A plate identifier is required.
        /// </summary>
        public void ButtonPlay()
        {
            // Callers must handle this exception, which carries the message for the user.
            if (string.IsNullOrWhiteSpace(PlateId))
                throw new System.ApplicationException(Resources.PlateIdentifierRequiered);
            Context.reInitSessionTimer();
            Context.RunCountOperation();
            PlateOperation plate = Context.PlateOperation;
            // The image is kept as it was right after the automatic count, before any manual
            // corrections. It is null when there is no processed view.
            plate.AutoProcessedImage = plate.processedView?.GetViewImage(true);
            // Play stays off while a valid result is waiting to be accepted or discarded.
            IsPlayEnabled = !plate.ResultValid;
            NotifyPropertyChanged(nameof(NoResultToAcceptOrDiscard));
        }

        /// <summary>
        /// Stores the count; returns the run's Id, or -1 when nothing was stored.
        /// </summary>
        public virtual int ButtonSaveCount()
        {
            if (string.IsNullOrWhiteSpace(PlateId))
                throw new System.ApplicationException(Resources.PlateIdentifierRequiered);
            Context.reInitSessionTimer();
            // Manual editing is ended before the result is stored.
            ColonyCountInteraction = false;
            ValidAreaInteraction = false;
            int id = Context.SaveCountRun();
            // On failure the plate identifier and comments are kept for another try.
            if (id >= 0)
            {
                Context.MethodContext.IsReprocessed = false;
                Comments = string.Empty;
                PlateId = Method.autoInc > 0 ? FileTools.SufixIncrement(PlateId) : string.Empty;
            }
            // Runs whether or not the run was stored.
            AfterResult();
            return id;
        }

        /// <summary>
        /// Drops the count without storing anything.
        /// </summary>
        public void ButtonDiscardNotSavedCountRun()
        {
            ColonyCountInteraction = false;
            ValidAreaInteraction = false;
            Context.ClearOperation();
            Context.MethodContext.IsReprocessed = false;
            AfterResult();
        }

        void AfterResult()
        {
            IsPlateIdValid = !string.IsNullOrWhiteSpace(PlateId);
            // Play is enabled only when there is a plate identifier.
            IsPlayEnabled = IsPlateIdValid;
            NotifyPropertyChanged(nameof(NoResultToAcceptOrDiscard));
        }

        public void ButtonClose()
        {
            // Any unsaved result is dropped when the screen closes.
            Context.ClearOperation();
            Context.State = ProcessContext.ProcessState.Other;
        }

        /// <summary>
        /// Reads the method again from the store, dropping the values changed on this screen.
        /// </summary>
        public void ButtonReload()
        {
            // Called directly rather than through MethodSelectedItem, whose setter ignores an
            // unchanged Id.
            Context.MethodContext.SetCurrentMethodById(Method.Id);
            Context.RefreshOperation(PlateOperation.PrcStep.ScaledMap);
        }

        public void ButtonOpenSelectMarkColor()
        {
            // The mark colour is held as an ARGB int and converted both ways, alpha included.
            using (ColorDialog dialog = new ColorDialog { Color = Color.FromArgb(CurrentColonyClassMarkColor) })
                if (dialog.ShowDialog() == DialogResult.OK)
                    CurrentColonyClassMarkColor = dialog.Color.ToArgb();
        }

        #endregion
    }
}
