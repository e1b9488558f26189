/*
 * Binds the colony count settings editors to four model views (colony classes, image capture,
 * display options and advanced parameters) with Windows Forms data bindings. It also hooks the
 * handlers that keep the process state, the colony class tabs and the plate image interaction in
 * step. SetBindings is the entry point: it creates or reuses the model views, binds every editor,
 * subscribes the handlers in a set order and refreshes the results table and the image. The other
 * methods are those handlers and their helpers: validation and Parse/Format converters for numeric
 * text, clamping for the diameter spinners, management of the class tabs that share one group box,
 * and routing of colour box events to the plate operation. They share Context, the static
 * PlateOperation.ip filter state and the single gbColonyClasses panel.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DialogTools;
using FlashGrow20;
using ProcessTools;
using NewAppFG2.Properties;
using System.Drawing;
using System.ComponentModel;
using System.Linq;
using FlashGrow20.Data;
using NewAppFG2.CustomControls.ModelViews;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlColonyCountSettings : ctrlBase
    {
        /// <summary>
        /// Runs the whole binding pass in a fixed order: it visits the tabs, binds each model
        /// view's editors, attaches the change handlers after the initial selections, reloads the
        /// results table, redraws the image and finally hides the SAT tabs when needed.
        /// </summary>
        public override void SetBindings()
        {
            // The model view is only created when none exists, so an existing instance and its
            // edited values are kept.
            if (_modelView == null)
            {
                _modelView = new ctrlColonyCountSettings_MV(Context);
            }
            // The first tab is the colony class tab, so the state starts as CountSettings. The tab
            // change handler is not subscribed until later, so the tab selections below do not
            // overwrite this state.
            Context.State = ProcessContext.ProcessState.CountSettings;
            // Detached while binding so that the tab changes made here do not set
            // SelectedColonyClassId or refill the colour box. It is attached again just before
            // SelectCurrentClass.
            tabColonyClasses.SelectedIndexChanged -= tabColonyClasses_SelectedIndexChanged;
            // Shows each page once so that the controls on every tab are created before they are
            // bound, because Windows Forms builds tab page contents when a page is first shown.
            foreach (TabPage tabP in tabControlParent.TabPages)
            {
                tabControlParent.SelectTab(tabP.Name);
            }

            // Returns to the first tab. No handler on tabControlParent is attached yet, so this
            // has no side effects.
            tabControlParent.SelectTab(0);

            // Points the shared filter edit index at the current colony's count result, the same
            // way twinColorBox_Event does before each colour filter edit.
            PlateOperation.ip.editFilterIdx = Context.MethodContext.CurrentColony.IdxCountResult;
            txtMethodName.DataBindings.Add("Text", _modelView, nameof(_modelView.MethodName), false, DataSourceUpdateMode.OnPropertyChanged);

            // The colour box and its count mode combo are filled before ColorDataString is bound,
            // and the combo handler is held off during the fill.
            SetTwinColorBoxDataSource();
            twinColorBox.DataBindings.Add("ColorDataString", _modelView, nameof(_modelView.BlobColors), false, DataSourceUpdateMode.OnPropertyChanged);
            txtMethodDescription.DataBindings.Add("Text", _modelView, nameof(_modelView.MethodDescription), false, DataSourceUpdateMode.OnPropertyChanged);
            // OnValidation writes the class name only when the box is validated, so a partly typed
            // name is never pushed to the model or to the tab titles that are matched against it.
            txtColonyClassId.DataBindings.Add("Text", _modelView, nameof(_modelView.CurrentColonyClassName), false, DataSourceUpdateMode.OnValidation);
            scbClassMarkColor.DataBindings.Add("color", _modelView, nameof(_modelView.CurrentColonyClassMarkColor), true, DataSourceUpdateMode.OnPropertyChanged);
            context.MethodContext.PropertyChanged += new PropertyChangedEventHandler(contextMethodContext_PropertyChanged);
            twinColorBox.Event += twinColorBox_Event;
            // Only the direct children of this control are visited. The two colour boxes sit
            // inside twinColorBox, so they get Control_Enter explicitly just below.
            foreach (Control ctrl in Controls)
            {
                ctrl.Enter += Control_Enter;
            }
            twinColorBox.acceptColorsBox.Enter += Control_Enter;
            twinColorBox.rejectColorsBox.Enter += Control_Enter;
            // Clicking either label moves focus to the control held in its Tag, and that control's
            // Enter then runs Control_Enter.
            twinColorBox.acceptColorsLabel.Click += interactiveLabel_Click;
            twinColorBox.rejectColorsLabel.Click += interactiveLabel_Click;
            _modelView.PropertyChanged += _modelView_PropertyChanged;
            // Loads the count results table into the panel. The same two calls run again after all
            // the bindings are set.
            dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
            dataDialogPanel1.Read();
            // The valid area box shows ExcludedFraction as text such as "7.50 %" through
            // FloatTo2Dec. _2DecToFloat strips the percent sign again before the value is written
            // back.
            Binding validAreaBinding = new Binding("Text", _modelView, nameof(_modelView.ExcludedFraction), true, DataSourceUpdateMode.OnPropertyChanged);
            validAreaBinding.Format += FloatTo2Dec;
            validAreaBinding.Parse += _2DecToFloat;
            txtValidArea.DataBindings.Add(validAreaBinding);
            minDiamUpDown.DataBindings.Add("Value", _modelView, nameof(_modelView.MinDiameter), false, DataSourceUpdateMode.OnPropertyChanged);
            maxDiamUpDown.DataBindings.Add("Value", _modelView, nameof(_modelView.MaxDiameter), false, DataSourceUpdateMode.OnPropertyChanged);
            // With formatting on and string.Empty as the null value, a limit that has no value
            // shows as an empty box. Edits are written only on validation.
            lowerLimitBox.DataBindings.Add("Text", _modelView, nameof(_modelView.ColonyClassLowerLimit), true, DataSourceUpdateMode.OnValidation, string.Empty);
            UpperLimitBox.DataBindings.Add("Text", _modelView, nameof(_modelView.ColonyClassUpperLimit), true, DataSourceUpdateMode.OnValidation, string.Empty);
            // The "E2" format shows the CFU limits in scientific notation with two decimals; for
            // example, 1500 is shown as 1.50E+003.
            CFUWarnLimitBox.DataBindings.Add("Text", _modelView, nameof(_modelView.ColonyClassCFUWarning), true, DataSourceUpdateMode.OnValidation, string.Empty, "E2");
            CFUAlarmLimitBox.DataBindings.Add("Text", _modelView, nameof(_modelView.ColonyClassCFUAlarm), true, DataSourceUpdateMode.OnValidation, string.Empty, "E2");

            // Reattached before SelectCurrentClass, so any tab change that it makes runs the
            // handler and sets the class id and colour box for that tab.
            tabColonyClasses.SelectedIndexChanged += tabColonyClasses_SelectedIndexChanged;
            SelectCurrentClass();
            // Makes sure the shared gbColonyClasses panel is on the tab that is now selected.
            AddControlsToTabpage(tabColonyClasses.SelectedTab);

            RefreshChangesIndicator();
            Context.EnableShowSelectedImage = true;

            // Both labels follow the same model flag, so adding and removing classes are enabled
            // or disabled together.
            lblAddColony.DataBindings.Add(nameof(Enabled), _modelView, nameof(_modelView.EnableAddRemoveColonyClasses), false, DataSourceUpdateMode.OnPropertyChanged);
            lblRemoveColony.DataBindings.Add(nameof(Enabled), _modelView, nameof(_modelView.EnableAddRemoveColonyClasses), false, DataSourceUpdateMode.OnPropertyChanged);

            //Image Capture
            tabControlParent.SelectedIndexChanged += tabControlParent_SelectedIndexChanged;
            if (_modelViewImageCapture == null)
            {
                _modelViewImageCapture = new ctrlImageCaptureSettings_MV(Context);
            }
            _modelViewImageCapture.PropertyChanged += _modelViewImageCapture_PropertyChanged;
            chkAutomaticExposureTime.DataBindings.Add("Checked", _modelViewImageCapture, nameof(_modelViewImageCapture.AutomaticExposureTime), false, DataSourceUpdateMode.OnPropertyChanged);
            exposureUpDown.DataBindings.Add("Value", _modelViewImageCapture, nameof(_modelViewImageCapture.ExposureTime), false, DataSourceUpdateMode.OnPropertyChanged);

            // The plate diameter passes through plateDiameter_Binding_Parse on its way to the
            // model, which clamps it to the range from 40 to context.MmRealHeight.
            Binding bindPlateSizeControl = new Binding("Value", _modelViewImageCapture, nameof(_modelViewImageCapture.PlateDiameter), false, DataSourceUpdateMode.OnPropertyChanged);
            bindPlateSizeControl.Parse += new ConvertEventHandler(plateDiameter_Binding_Parse);
            plateDiameterUpDown.DataBindings.Add(bindPlateSizeControl);

            // The image diameter is clamped by imageDiameter_Binding_Parse to the range from 40 to
            // context.PlateDiameter before it reaches the model.
            Binding bindImageDiameterControl = new Binding("Value", _modelViewImageCapture, nameof(_modelViewImageCapture.ImageDiameter), false, DataSourceUpdateMode.OnPropertyChanged);
            bindImageDiameterControl.Parse += new ConvertEventHandler(imageDiameter_Binding_Parse);
            imageDiameterUpDown.DataBindings.Add(bindImageDiameterControl);
            offXUpDown.DataBindings.Add("Value", _modelViewImageCapture, nameof(_modelViewImageCapture.OffsetX), false, DataSourceUpdateMode.OnPropertyChanged);
            offYUpDown.DataBindings.Add("Value", _modelViewImageCapture, nameof(_modelViewImageCapture.OffsetY), false, DataSourceUpdateMode.OnPropertyChanged);

            // Display and value members are set before DataSource, so each lighting mode item
            // shows its "Name" column and reports its "id" column as its value.
            cmbLigthingMode.SelectedValue = "id";
            cmbLigthingMode.DisplayMember = "Name";
            cmbLigthingMode.ValueMember = "id";
            cmbLigthingMode.DataSource = _modelViewImageCapture.ExistingLightingMode;

            // The initial lighting mode is selected before the change handler is attached, so this
            // selection is not treated as a user change.
            SelectCurrentLightingMode();
            cmbLigthingMode.SelectedValueChanged += cmbLightingMode_SelectedValueChanged;

            Context.EnableShowSelectedImage = true;

            //// Options settings

            if (_modelViewOptionsSettings == null)
            {
                // Created only when missing, like the other model views.
                _modelViewOptionsSettings = new ctrlOptionsSettings_MV(Context);
            }
            _modelViewOptionsSettings.PropertyChanged += _modelViewOptionSettings_PropertyChanged;

            // Overlay colours, line thickness and the option check boxes write straight to the
            // options model view on every change.
            singleColorPlateLimits.DataBindings.Add(nameof(singleColorPlateLimits.color), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.PlateLimitsColor), false, DataSourceUpdateMode.OnPropertyChanged);
            singleColorImageLimits.DataBindings.Add(nameof(singleColorImageLimits.color), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.ImageLimitsColor), false, DataSourceUpdateMode.OnPropertyChanged);
            singleColorCountedLimits.DataBindings.Add(nameof(singleColorCountedLimits.color), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.CountedLimitsColor), false, DataSourceUpdateMode.OnPropertyChanged);
            singleColorSpiralGrid.DataBindings.Add(nameof(singleColorSpiralGrid.color), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.SpiralGridColor), false, DataSourceUpdateMode.OnPropertyChanged);
            lineThicknessUpDown.DataBindings.Add("Value", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.LineThickness), false, DataSourceUpdateMode.OnPropertyChanged);
            resultsGroupCheckBox.DataBindings.Add("Checked", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnableResultsGroup), false, DataSourceUpdateMode.OnPropertyChanged);
            spiralModeCheckBox.DataBindings.Add("Checked", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnableSpiralMode), false, DataSourceUpdateMode.OnPropertyChanged);
            dilutionFactorCheckBox.DataBindings.Add("Checked", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnableDilutionFactor), false, DataSourceUpdateMode.OnPropertyChanged);
            inoculatedVolumeCheckBox.DataBindings.Add("Checked", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnableInoculatedVolume), false, DataSourceUpdateMode.OnPropertyChanged);
            manualCorrectionCheckBox.DataBindings.Add("Checked", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.ManualCorrection), false, DataSourceUpdateMode.OnPropertyChanged);
            chkMinDiameter.DataBindings.Add("Checked", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnableMinDiameter), false, DataSourceUpdateMode.OnPropertyChanged);
            chkPlateDiameter.DataBindings.Add(nameof(chkPlateDiameter.Checked), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnablePlateDiameter), false, DataSourceUpdateMode.OnPropertyChanged);
            chkSmoothing.DataBindings.Add(nameof(chkSmoothing.Checked), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnableSmoothing), false, DataSourceUpdateMode.OnPropertyChanged);
            chkThresholdToBack.DataBindings.Add(nameof(chkThresholdToBack.Checked), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.EnableThresholdToBackground), false, DataSourceUpdateMode.OnPropertyChanged);
            autoIncCheckBox.DataBindings.Add(nameof(autoIncCheckBox.Checked), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.AutoInc), false, DataSourceUpdateMode.OnPropertyChanged);

            // The combo's DataSource is itself bound, so the list is replaced whenever the model
            // raises a change for ExistingSpiralMode. Items are shown by their "name" member.
            cmbInoculationMode.DisplayMember = "name";
            cmbInoculationMode.DataBindings.Add("DataSource", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.ExistingSpiralMode), false, DataSourceUpdateMode.OnPropertyChanged);
            cmbResultsGroup.DisplayMember = "name";
            cmbResultsGroup.DataBindings.Add("DataSource", _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.ExistingResultGroups), false, DataSourceUpdateMode.OnPropertyChanged);
            // The initial selections are made before cmbResultsGroup_SelectedIndexChanged is
            // attached on the next line.
            SelectCurrentResultGroup();
            SelectCurrentInoculationMode();
            cmbResultsGroup.SelectedIndexChanged += cmbResultsGroup_SelectedIndexChanged;
            // On a bad or out of range entry, the validating handler restores the previous text
            // and cancels, which keeps focus in the box.
            txtDilutionFactor.Validating += txtDilutionFactor_Validating;
            // Text is converted with the invariant culture by the Parse and Format handlers below,
            // and an empty box maps to a null dilution factor.
            Binding bindDilutionFactor = txtDilutionFactor.DataBindings.Add(nameof(txtDilutionFactor.Text), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.CurrentDilutionFactor), true, DataSourceUpdateMode.OnValidation, string.Empty);
            bindDilutionFactor.Parse += txtDilutionFactorBinding_Parse;
            bindDilutionFactor.Format += txtDilutionFactorBinding_Format;
            txtInoculatedVolume.Validating += txtInoculatedVolume_Validating;
            // The inoculated volume is handled the same way as the dilution factor: range checked
            // on validation, invariant culture conversion, and an empty box meaning null.
            Binding bindInoculatedVolume = txtInoculatedVolume.DataBindings.Add(nameof(txtInoculatedVolume.Text), _modelViewOptionsSettings, nameof(_modelViewOptionsSettings.CurrentInoculatedVolume), true, DataSourceUpdateMode.OnValidation, string.Empty);
            bindInoculatedVolume.Parse += txtInoculatedVolumeBinding_Parse;
            bindInoculatedVolume.Format += txtInoculatedVolumeBinding_Format;
            Context.EnableShowSelectedImage = true;
            //// Advance settings

            if (_modelViewAdvancedParameters == null)
            {
                // Uses ctrlSatParameters_MV.Instance when one is set instead of creating a new
                // model view.
                if (ctrlSatParameters_MV.Instance == null)
                {
                    _modelViewAdvancedParameters = new ctrlSatParameters_MV(Context);
                }
                else
                {
                    _modelViewAdvancedParameters = ctrlSatParameters_MV.Instance;
                }
            }

            // Each advanced slider writes its value to the SAT model view as soon as it changes.
            flatGradBar.DataBindings.Add(nameof(flatGradBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.FlatGradient), false, DataSourceUpdateMode.OnPropertyChanged);
            flatAngleBar.DataBindings.Add(nameof(flatAngleBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.CrestConnection), false, DataSourceUpdateMode.OnPropertyChanged);
            flatDifBar.DataBindings.Add(nameof(flatDifBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.FlatDiff), false, DataSourceUpdateMode.OnPropertyChanged);
            ctrGradBar.DataBindings.Add(nameof(ctrGradBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.CtrGradient), false, DataSourceUpdateMode.OnPropertyChanged);
            ctrAccutanceBar.DataBindings.Add(nameof(ctrAccutanceBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.CtrAccutance), false, DataSourceUpdateMode.OnPropertyChanged);
            thrToBackBar.DataBindings.Add(nameof(thrToBackBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.ThrToBack), false, DataSourceUpdateMode.OnPropertyChanged);
            colorThrBar.DataBindings.Add(nameof(colorThrBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.ColorThreshold), false, DataSourceUpdateMode.OnPropertyChanged);
            chromaWeightBar.DataBindings.Add(nameof(chromaWeightBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.ChromaWeight), false, DataSourceUpdateMode.OnPropertyChanged);
            clrLatitudeBar.DataBindings.Add(nameof(clrLatitudeBar.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.Latitude), false, DataSourceUpdateMode.OnPropertyChanged);
            tbMergeLatitude.DataBindings.Add(nameof(tbMergeLatitude.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.MergeLatitude), false, DataSourceUpdateMode.OnPropertyChanged);
            txtSmoothing.DataBindings.Add(nameof(txtSmoothing.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.Smoothing), true, DataSourceUpdateMode.OnPropertyChanged);
            tbMinDistance.DataBindings.Add(nameof(tbMinDistance.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.ShapeMinDistance), true, DataSourceUpdateMode.OnPropertyChanged);
            tbMaxOverlap.DataBindings.Add(nameof(tbMaxOverlap.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.ShapeMaxOverlap), true, DataSourceUpdateMode.OnPropertyChanged);
            tbRidgeAngle.DataBindings.Add(nameof(tbRidgeAngle.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.RidgeAngle), false, DataSourceUpdateMode.OnPropertyChanged);
            chkFillHoles.DataBindings.Add(nameof(chkFillHoles.Checked), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.FillHoles), true, DataSourceUpdateMode.OnPropertyChanged);
            chkBackless.DataBindings.Add(nameof(chkBackless.Checked), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.Backless), true, DataSourceUpdateMode.OnPropertyChanged);
            tbMinRelSize.DataBindings.Add(nameof(tbMinRelSize.Value), _modelViewAdvancedParameters, nameof(_modelViewAdvancedParameters.MinRelSizeBar), false, DataSourceUpdateMode.OnPropertyChanged);

            // Subscribed only after all the sliders are bound.
            _modelViewAdvancedParameters.PropertyChanged += _modelViewAdvancedParameters_PropertyChanged;

            // Reloads the results table now that every model view is bound.
            dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
            dataDialogPanel1.Read();
            // Clears the stored count circle diameter and position, then refreshes the plate image
            // starting from the ScaledMap step.
            ShowSliderValues();
            PlateOperation.vs.countCircleDiameter = null;
            PlateOperation.vs.countCircleX = null;
            PlateOperation.vs.countCircleY = null;
            context.RefreshOperation(PlateOperation.PrcStep.ScaledMap);
            // The advanced (SAT) parameters are for the service user only.
            if (Context.UserName != Resources.UsrSAT)
            {
                // Removing the pages after binding leaves their controls bound; the pages are only
                // taken out of the tab control.
                tabControlParent.TabPages.Remove(tabAdvanced1);
                tabControlParent.TabPages.Remove(tabAdvanced2);
            }
        }

        /// <summary>
        /// An empty box is accepted as is. Otherwise the text must parse with NumberStyles.Float
        /// and the invariant culture and fall between Context.DilutionFactorMin and
        /// DilutionFactorMax. For example, "1,5" fails to parse because thousands separators are
        /// not allowed. Each failure shows a message, undoes the last edit and cancels validation.
        /// </summary>
        private void txtDilutionFactor_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtDilutionFactor.Text))
            {
                return;
            }

            double dilutionFactorNew;
            try
            {
                dilutionFactorNew = double.Parse(txtDilutionFactor.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                txtDilutionFactor.Undo();
                e.Cancel = true;
                return;
            }

            if (dilutionFactorNew > Context.DilutionFactorMax)
            {
                MessageBox.Show($"{Resources.ValuesOver} {Context.DilutionFactorMax} {Resources.AreNotAllowed}");
                txtDilutionFactor.Undo();
                e.Cancel = true;
                return;
            }

            if (dilutionFactorNew < Context.DilutionFactorMin)
            {
                MessageBox.Show($"{Resources.ValuesBelow} {Context.DilutionFactorMin} {Resources.AreNotAllowed}");
                txtDilutionFactor.Undo();
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Only acts when the target is double?. Blank text becomes null, and other text is parsed
        /// with the invariant culture, so "2.5" is read the same on any system. A parse failure is
        /// thrown again to the binding. Other target types are left unchanged.
        /// </summary>
        private void txtDilutionFactorBinding_Parse(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType == typeof(double?))
            {
                string stringValue = e.Value as string;

                if (string.IsNullOrWhiteSpace(stringValue))
                {
                    e.Value = null;

                    return;
                }

                try
                {
                    var doubleValue = double.Parse(stringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                    e.Value = doubleValue;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Null is shown as an empty box. Other values are shown with the invariant culture's
        /// ToString.
        /// </summary>
        private void txtDilutionFactorBinding_Format(object sender, ConvertEventArgs e)
        {
            // For example, 0.5 is shown as "0.5" even on a system whose decimal separator is a
            // comma.
            if (e.DesiredType == typeof(string))
            {
                var doublleValue = e.Value as double?;

                if (!doublleValue.HasValue)
                {
                    e.Value = string.Empty;

                    return;
                }

                e.Value = doublleValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Same checks as the dilution factor, but against Context.InoculatedVolumeMin and
        /// InoculatedVolumeMax: a parse failure or a value out of range shows a message, undoes the
        /// edit and cancels.
        /// </summary>
        private void txtInoculatedVolume_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtInoculatedVolume.Text))
            {
                return;
            }

            double inoculatedVolumeNew;
            try
            {
                inoculatedVolumeNew = double.Parse(txtInoculatedVolume.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                txtInoculatedVolume.Undo();
                e.Cancel = true;
                return;
            }

            if (inoculatedVolumeNew > Context.InoculatedVolumeMax)
            {
                MessageBox.Show($"{Resources.ValuesOver} {Context.InoculatedVolumeMax} {Resources.AreNotAllowed}");
                txtInoculatedVolume.Undo();
                e.Cancel = true;
            }

            if (inoculatedVolumeNew < Context.InoculatedVolumeMin)
            {
                MessageBox.Show($"{Resources.ValuesBelow} {Context.InoculatedVolumeMin} {Resources.AreNotAllowed}");
                txtInoculatedVolume.Undo();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Converts the inoculated volume text to double? in the same way as the dilution factor
        /// parser, with blank text becoming null.
        /// </summary>
        private void txtInoculatedVolumeBinding_Parse(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType == typeof(double?))
            {
                string stringValue = e.Value as string;

                if (string.IsNullOrWhiteSpace(stringValue))
                {
                    e.Value = null;

                    return;
                }

                try
                {
                    var doubleValue = double.Parse(stringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                    e.Value = doubleValue;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Shows null as an empty box and other values with the invariant culture, matching the
        /// parser above.
        /// </summary>
        private void txtInoculatedVolumeBinding_Format(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType == typeof(string))
            {
                var doublleValue = e.Value as double?;

                if (!doublleValue.HasValue)
                {
                    e.Value = string.Empty;

                    return;
                }

                e.Value = doublleValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Clamps first to the plate diameter and then to a floor of 40. For example, with a plate
        /// of 90, an entry of 120 becomes 90 and an entry of 30 becomes 40. If the plate is 30, an
        /// entry of 120 first becomes 30 and then 40, so the floor wins.
        /// </summary>
        private void imageDiameter_Binding_Parse(object sender, ConvertEventArgs e)
        {
            double plateDiameter = context.PlateDiameter;
            float mindiameter = 40;
            if (float.Parse(e.Value.ToString()) > plateDiameter)
            {
                e.Value = plateDiameter;
            }

            if (float.Parse(e.Value.ToString()) < mindiameter)
            {
                e.Value = mindiameter;
            }
        }

        /// <summary>
        /// Same clamping as the image diameter, but the upper bound is context.MmRealHeight and the
        /// floor is 40.
        /// </summary>
        private void plateDiameter_Binding_Parse(object sender, ConvertEventArgs e)
        {
            float bigSize = context.MmRealHeight;
            float smallSize = 40;
            if (float.Parse(e.Value.ToString()) > bigSize)
            {
                e.Value = bigSize;
            }

            if (float.Parse(e.Value.ToString()) < smallSize)
            {
                e.Value = smallSize;
            }
        }

        /// <summary>
        /// The combo handler is detached while the model view fills the colour box. Otherwise,
        /// filling the combo would clear the edit filter and rebuild blobs.
        /// </summary>
        private void SetTwinColorBoxDataSource()
        {
            twinColorBox.countModeCombo.SelectedIndexChanged -= countModeCombo_SelectedIndexChanged;
            _modelView.SetTwinColorBoxDataSource(twinColorBox);
            twinColorBox.countModeCombo.SelectedIndexChanged += countModeCombo_SelectedIndexChanged;
        }

        private void tabControlParent_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetContextStateMatchingSelectedTab();
        }

        /// <summary>
        /// Maps the Name of the selected main tab to a process state. Any tab not listed leaves
        /// Context.State unchanged.
        /// </summary>
        private void SetContextStateMatchingSelectedTab()
        {

            switch (tabControlParent.SelectedTab.Name)
            {
                case "tabPageColonyClasses":
                    Context.State = ProcessContext.ProcessState.CountSettings;
                    break;
                case "tabImageCapture":
                    Context.State = ProcessContext.ProcessState.ImageCaptureSettings;
                    break;
                case "tabAdvanced1":
                case "tabAdvanced2":
                    Context.State = ProcessContext.ProcessState.SATParams;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The class tab whose text equals the current class name is selected and all tab titles
        /// are refreshed. If no tab matches, for example after a class was deleted and nothing is
        /// selected, the tabs are rebuilt from the model and the search runs once more.
        /// </summary>
        private void SelectCurrentClass()
        {
            foreach (TabPage tabP in tabColonyClasses.TabPages)
            {
                if (tabP.Text == _modelView.CurrentColonyClassName)
                {
                    tabColonyClasses.SelectedTab = tabP;
                    FillColonyTabs();
                    break;
                }
            }
            /// it would happen when when delete a class, tabColonyClasses.SelectedIndex == -1
            if (tabColonyClasses.SelectedTab == null || tabColonyClasses.SelectedTab.Text != _modelView.CurrentColonyClassName)
            {
                // Rebuilds the tabs from the model before searching again, so a class whose tab
                // was missing or renamed can still be found.
                FillColonyTabs();
                foreach (TabPage tabP in tabColonyClasses.TabPages)
                {
                    if (tabP.Text == _modelView.CurrentColonyClassName)
                    {
                        tabColonyClasses.SelectedTab = tabP;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the model's colonies by index: when the tab count equals the index, a new tab is
        /// appended, and then tab i gets colony i's name. For example, with 3 colonies and 1 tab,
        /// tab 0 is renamed and tabs 1 and 2 are added.
        /// </summary>
        private void FillColonyTabs()
        {
            RemoveTabsButFirst();

            for (int idx = 0; idx < _modelView.ExistingMethodColonies.Count; idx++)
            {
                if (tabColonyClasses.TabPages.Count == idx)
                {
                    AddColonyTab(idx);
                    FillColonyTabs(idx);
                }
                else
                {
                    FillColonyTabs(idx);
                }
            }
        }

        /// <summary>
        /// Only trims when there are more tabs than colonies, as happens after a class is deleted.
        /// </summary>
        private void RemoveTabsButFirst()
        {
            if (tabColonyClasses.TabCount > _modelView.ExistingMethodColonies.Count)
            {
                for (int idx = 1; idx < tabColonyClasses.TabCount; idx++)//// Tabpage 0 ("New colony class") cannot be removed
                {
                    tabColonyClasses.TabPages.RemoveAt(idx);
                }
            }
        }

        /// <summary>
        /// Adds a page titled with the colony name. Calling AddControlsToTabpage on every page only
        /// affects pages that are still empty.
        /// </summary>
        private void AddColonyTab(int i)
        {
            tabColonyClasses.TabPages.Add(_modelView.ExistingMethodColonies[i].name);
            foreach (TabPage tb in tabColonyClasses.TabPages)
            {
                AddControlsToTabpage(tb);
            }
        }

        /// <summary>
        /// gbColonyClasses is a single panel, and adding a control to a new parent takes it off its
        /// old one. So the panel moves to whichever empty page receives it, and the page it left
        /// becomes empty again.
        /// </summary>
        private void AddControlsToTabpage(TabPage tp)
        {
            tp.UseVisualStyleBackColor = true;
            if (tp.Controls.Count == 0)
            {
                tp.SuspendLayout();
                tp.Controls.Add(gbColonyClasses);
                tp.PerformLayout();
            }
        }

        private void FillColonyTabs(int i)
        {
            tabColonyClasses.TabPages[i].Text = _modelView.ExistingMethodColonies[i].name;
        }

        /// <summary>
        /// Reads the colour string saved on the current colony of the method context.
        /// </summary>
        private string GetBlobColorsFromSelectedClass()
        {
            return Context.MethodContext.CurrentColony.BlobColors;
        }

        /// <summary>
        /// Reads the "Mode" column of the selected row and casts it to CountMode. In Filter mode,
        /// the edit filter is cleared and reloaded with the colony's saved colours, and if the
        /// layer filter interaction is enabled, the accept label is highlighted and its target is
        /// focused. In the other modes, the string of the cleared filter is used. Either way, blobs
        /// are rebuilt.
        /// </summary>
        private void countModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            _modelView.SelectedCountMode = (ImageProcess.CountMode)int.Parse(((DataRowView)twinColorBox.countModeCombo.SelectedItem).Row["Mode"].ToString());
            if (_modelView.SelectedCountMode == ImageProcess.CountMode.Filter)
            {
                if (PlateOperation.ip.editFilter != null)
                {
                    PlateOperation.ip.editFilter.ClearAll();
                    _modelView.BlobColors = GetBlobColorsFromSelectedClass();
                }
                else
                {
                    _modelView.BlobColors = string.Empty;
                }
                if (Context.PlateOperation.EnableInteraction(PlateOperation.ImageInteraction.LayerFilter, null))
                {
                    twinColorBox.acceptColorsLabel.BackColor = System.Drawing.Color.Yellow;
                    if ((twinColorBox.acceptColorsLabel.Tag is Control tagControl))
                    {
                        tagControl.Focus();
                    }
                }

                Context.RefreshOperation(PlateOperation.PrcStep.BuildBlobs);
            }
            else
            {
                if (PlateOperation.ip.editFilter != null)
                {
                    PlateOperation.ip.editFilter.ClearAll();
                    _modelView.BlobColors = PlateOperation.ip.editFilter.GetFilterString();
                }
                else
                {
                    _modelView.BlobColors = string.Empty;
                }
                context.RefreshOperation(PlateOperation.PrcStep.BuildBlobs);
            }
        }

        /// <summary>
        /// Points the filter index at the current colony, then forwards accept and reject
        /// selections as an int index and any other event id to EditColorFilter. It returns null
        /// when no edit filter exists and true after an accept or reject.
        /// </summary>
        private object twinColorBox_Event(object source, object eventId, object data)
        {
            PlateOperation.ip.editFilterIdx = Context.MethodContext.CurrentColony.IdxCountResult;
            if (PlateOperation.ip.editFilter != null)
            {
                switch ((TwinColorBox.EventId)eventId)
                {
                    case TwinColorBox.EventId.AcceptSelect:
                        context.PlateOperation.AcceptSelect((int)data);
                        return true;
                    case TwinColorBox.EventId.RejectSelect:
                        context.PlateOperation.RejectSelect((int)data);
                        return true;
                    default:
                        return context.PlateOperation.EditColorFilter((TwinColorBox.EventId)eventId, data);
                }
            }

            return null;
        }

        /// <summary>
        /// Moves focus to the control stored in the label's Tag, which raises Enter on that control
        /// and so runs Control_Enter.
        /// </summary>
        private void interactiveLabel_Click(object sender, EventArgs e)
        {
            Control theButton = sender as Control;
            if (theButton.Tag is Control)
            {
                (theButton.Tag as Control).Focus();
            }
        }

        /// <summary>
        /// Each time a control gains focus, image interaction is switched off and both colour
        /// labels turn white. Interaction is only set up again when the control's Tag is a control
        /// and SetParameterInteraction accepts it. Rejecting is then true only for the reject
        /// label, and the matching label turns yellow.
        /// </summary>
        public void Control_Enter(object sender, System.EventArgs e)
        {
            Control theControl = (Control)sender;
            Context.PlateOperation.DisableInteraction();
            twinColorBox.rejectColorsLabel.BackColor = Color.White;
            twinColorBox.acceptColorsLabel.BackColor = Color.White;
            if (theControl.Tag is Control && Context.SetParameterInteraction(theControl))
            {
                if (Context.SetParameterInteraction(theControl))
                {
                    if (theControl.Tag is Control && ((Control)theControl.Tag) == twinColorBox.rejectColorsLabel)
                    {
                        Context.Rejecting = true;
                        twinColorBox.rejectColorsLabel.BackColor = System.Drawing.Color.Yellow;
                    }
                    else
                    {
                        Context.Rejecting = false;
                    }

                    if (theControl.Tag is Control && ((Control)theControl.Tag) == twinColorBox.acceptColorsLabel)
                    {
                        twinColorBox.acceptColorsLabel.BackColor = System.Drawing.Color.Yellow;
                    }
                }
            }
        }

        #region Colony Class tab controls

        /// <summary>
        /// Formats a float with two decimals and a percent sign in the current culture; for
        /// example, 7.5f becomes "7.50 %".
        /// </summary>
        private void FloatTo2Dec(object sender, ConvertEventArgs cevent)
        {
            if (cevent.DesiredType != typeof(string))
            {
                return;
            }

            cevent.Value = ((float)cevent.Value).ToString("0.00") + @" %";
        }

        /// <summary>
        /// Strips "%" and the surrounding spaces, then parses the text as float, int or otherwise
        /// double, whichever the binding asks for. For example, "7.50 %" becomes 7.5f. The current
        /// culture is used.
        /// </summary>
        private void _2DecToFloat(object sender, ConvertEventArgs cevent)
        {
            string text = cevent.Value.ToString().Replace("%", string.Empty).Trim();
            if (cevent.DesiredType == typeof(float))
            {
                cevent.Value = float.Parse(text);
            }
            else if (cevent.DesiredType == typeof(int))
            {
                cevent.Value = int.Parse(text);
            }
            else
            {
                cevent.Value = double.Parse(text);
            }
        }

        #endregion Colony Class tab controls

        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Finds the first colony of the current method whose name equals the tab title and selects
        /// its id. An empty page gets the shared panel back, and the colour box is refilled for the
        /// newly selected class.
        /// </summary>
        private void tabColonyClasses_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabColonyClasses.SelectedTab != null)
            {
                // Iterates over a ToList snapshot of the method's colonies.
                foreach (Colony col in Context.MethodContext.CurrentMethodColonies.ToList())
                {
                    if (col.name == tabColonyClasses.SelectedTab.Text)
                    {
                        _modelView.SelectedColonyClassId = col.id;
                        break;
                    }
                }
                if (tabColonyClasses.SelectedTab.Controls.Count == 0)
                {
                    AddControlsToTabpage(tabColonyClasses.SelectedTab);
                }
                SetTwinColorBoxDataSource();
            }
        }

        private void txtMethodDescription_TextChanged(object sender, EventArgs e)
        {

        }
    }
}
