/*
 * Drives the colony-count screen. SetBindings wires its controls to two model views and the shared
 * process context, and ClearBindings removes every one of those subscriptions; a flag makes each
 * of them run only once per pairing. A plate can come from typing, from a barcode read, from an
 * XML file in the remote input folder, or from the current row of a worksheet bound through
 * srcWorksheet. HandlePlateIdOrRemoteChanged decides which of these sources applies and turns the
 * play and confirm controls on or off to match. Model-view property changes are mapped to UI
 * updates and to reprocessing from a chosen pipeline step. Closing the screen and most worksheet
 * actions refuse to run while an unsaved result is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlColonyCount : ctrlBase
    {
        /// <summary>
        /// Main model view. It is created on the first SetBindings and kept for later rebinds, so
        /// its state survives a ClearBindings/SetBindings cycle.
        /// </summary>
        private ModelViews.ctrlColonyCount_MV _modelView;
        /// <summary>
        /// Model view for remote input. It holds RemoteInput, RemoteInputMode and the InputValue_*
        /// flags that decide which worksheet columns are applied. The tab drawing and the radio
        /// handlers read it, and SetBindings is what creates it.
        /// </summary>
        private ModelViews.WorkSheetDialog_MV _modelView_Worksheet;
        /// <summary>
        /// True between SetBindings and ClearBindings. Both methods return at once when the flag
        /// already has the value they would set, so handlers are never attached twice.
        /// </summary>
        private bool _bindingsHasBeenSet;
        /// <summary>
        /// Set when the remote folder, the XML file, the worksheet or the worksheet row for the
        /// plate id cannot be found. txtPlateIdentifier_LostFocus reads it to decide whether to
        /// warn. It starts true, so the plate counts as not found until a lookup succeeds.
        /// </summary>
        private bool RemoteSourceOrPlateItemNotFound = true;
        /// <summary>
        /// Header colour for each tab page. tabCountRun_DrawItem looks up every page it draws here,
        /// so each page has to be registered through SetTabHeader before the tabs are drawn.
        /// </summary>
        private Dictionary<TabPage, Color> TabColors = new Dictionary<TabPage, Color>();

        public ctrlColonyCount()
        {
            // The designer layout has to exist before the lines below replace the designer
            // captions with localized resource strings.
            InitializeComponent();

            lblColonyCount.Text = Resources.ColonyCount;
            tabPageOperationData.Text = Resources.OperationData;
            gbOperationData.Text = Resources.OperationData;
            lblComments.Text = Resources.PlateComments;
            lblMethod.Text = Resources.Method;
            lblPlateIdentifier.Text = Resources.PlateIdentifierRequiered;
            gbRunData.Text = Resources.RunData;
            lblSmoothing.Text = Resources.Smoothing;
            btnCreateResultsGroup.Text = Resources.CreateResultsGroup;
            btnMakeInputValuesPersistents.Text = Resources.MakeInputVariablesPersistents;
            btnReload.Text = Resources.Reload;
            plateDiameterLabel.Text = Resources.PlateDiameter;
            lblInoculationMode.Text = Resources.InoculationMode;
            lblResultsGroup.Text = Resources.ResultsGroup;
            lblDilutionFactor.Text = Resources.DilutionFactor;
            lblInoculatedVolume.Text = Resources.InoculatedVolume;
            tabPageResults.Text = Resources.Results;
            lblComments_2.Text = Resources.PlateComments;
            gbResults.Text = Resources.Results;
            lblValidArea.Text = Resources.ValidArea;
            lbl_PlateIdentifier_2.Text = Resources.PlateIdentifierRequiered;
            groupBox1.Text = Resources.RunInputValues;
            lblClassMarkColor.Text = Resources.ClassMarkColor;
            lblAbsoluteMinDiameter.Text = Resources.AbsoluteMinDiameter;
            thrToBackLabel.Text = Resources.ThresholdToBackground;
            tabRemote.Text = Resources.RemoteTab;
            gbWorksheetManagement.Text = Resources.WorksheetManagement;
            btnDelete.Text = Resources.Delete;
            btnExportWorksheet.Text = Resources.Export;
            btnImportWorksheet.Text = Resources.Import;
            btnEditWorksheet.Text = Resources.Edit;
            btnCreateWorksheet.Text = Resources.Create;
            btnReadWorksheet.Text = Resources.ReadWorksheet;
            gbRemoteInputMode.Text = Resources.RemoteInputMode;
            rbWorksheet.Text = Resources.Worksheet;
            rbInputFolder.Text = Resources.InputFolder;
            chkRemoteInputMode.Text = Resources.RemoteInputEnabled;

            // Each control gets its own ToolTip object, except the comment boxes (see
            // CreateToolTips).
            CreateToolTips();

            // These handlers are attached once for the lifetime of the control. The ones attached
            // in SetBindings are different: ClearBindings removes them.
            rbWorksheet.CheckedChanged += new EventHandler(rbWorksheet_CheckedChanged);
            rbInputFolder.CheckedChanged += new EventHandler(rbInputFolder_CheckedChanged);
            btnReload.Click += new EventHandler(btnReload_Click);
            btnMakeInputValuesPersistents.Click += new EventHandler(btnMakeInputValuesPersistents_Click);
            btnSelectClassMarkColor.Click += new EventHandler(btnSelectClassMarkColor_Click);
            btnReadWorksheet.Click += new EventHandler(btnReadWorksheet_Click);
            btnCreateWorksheet.Click += new EventHandler(btnCreateWorksheet_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnEditWorksheet.Click += new EventHandler(btnEditWorksheet_Click);
            btnImportWorksheet.Click += new EventHandler(btnImportWorksheet_Click);
            btnExportWorksheet.Click += new EventHandler(btnExportWorksheet_Click);
            btnCreateResultsGroup.Click += new EventHandler(btnCreateResultsGroup_Click);
            thrToBackBar.MouseUp += new MouseEventHandler(thrToBackBar_MouseUp);
            tbAbsoluteMinDiameter.Scroll += new EventHandler(tbAbsoluteMinDiameter_Scroll);

            // All three pages are registered in TabColors before owner drawing is switched on, so
            // DrawItem always finds a colour. The remote tab's entry is recomputed on every draw.
            SetTabHeader(tabPageOperationData, Color.AliceBlue);
            SetTabHeader(tabPageResults, Color.AliceBlue);
            SetTabHeader(tabRemote, Color.AliceBlue);
            // OwnerDrawFixed makes the tab control raise DrawItem for every header, and that
            // handler is where the colours are painted.
            tabCountRun.DrawMode = TabDrawMode.OwnerDrawFixed;
            tabCountRun.DrawItem += new DrawItemEventHandler(tabCountRun_DrawItem);
        }

        private void rbInputFolder_CheckedChanged(object sender, EventArgs e)
        {
            // Only the button that becomes checked writes the mode. The event raised for the other
            // button as it unchecks is ignored, so a switch writes the mode once.
            if (rbInputFolder.Checked)
            {
                _modelView_Worksheet.RemoteInputMode = ProcessContext.eRemoteInputMode.eFolder;
            }
        }

        private void rbWorksheet_CheckedChanged(object sender, EventArgs e)
        {
            // Same pattern as the folder radio button: only the checked state writes the mode.
            if (rbWorksheet.Checked)
            {
                _modelView_Worksheet.RemoteInputMode = ProcessContext.eRemoteInputMode.eWorksheet;
            }
        }

        private void SetTabHeader(TabPage page, Color color)
        {
            // Indexer assignment adds or replaces the entry, so calling this again for a page just
            // changes its colour. Invalidate repaints the headers with the new colour.
            TabColors[page] = color;
            tabCountRun.Invalidate();
        }

        private void tabCountRun_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The remote tab turns orange whenever remote input is on, overriding what
            // SetTabHeader stored. _modelView_Worksheet_PropertyChanged invalidates the tab
            // control when RemoteInput changes, so this runs again.
            if (_modelView_Worksheet.RemoteInput)
            {
                TabColors[tabRemote] = Color.Orange;
            }
            else
            {
                TabColors[tabRemote] = Color.AliceBlue;
            }

            TabPage page = tabCountRun.TabPages[e.Index];
            // The brush is disposed once the header is painted. Brushes.Black and Pens.DarkGray
            // are shared system objects and are not disposed.
            using (Brush brush = new SolidBrush(TabColors[page]))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
                SizeF textSize = e.Graphics.MeasureString(page.Text, e.Font);
                // Centres the caption. With a header 100 pixels wide and text 60 pixels wide, the
                // text starts 20 pixels from the left; the extra 1f moves it one pixel down.
                e.Graphics.DrawString(page.Text, e.Font, Brushes.Black,
                    e.Bounds.Left + (e.Bounds.Width - textSize.Width) / 2f,
                    e.Bounds.Top + (e.Bounds.Height - textSize.Height) / 2f + 1f);
                Rectangle border = e.Bounds;
                // Offset and then Inflate move the top edge down two pixels and cut the height by
                // two, leaving the bottom edge in place. For example, bounds at y=0 with height 20
                // become y=2 with height 18.
                border.Offset(0, 1);
                border.Inflate(0, -1);
                e.Graphics.DrawRectangle(Pens.DarkGray, border);
                e.DrawFocusRectangle();
            }
        }

        private void CreateToolTips()
        {
            // One ToolTip per control. tipComments is the exception: it serves both comment boxes,
            // one on each tab.
            ToolTip tipClose = new ToolTip();
            ToolTip tipPlay = new ToolTip();
            ToolTip tipAccept = new ToolTip();
            ToolTip tipDiscard = new ToolTip();
            ToolTip tipSettings = new ToolTip();
            ToolTip tipPlateId = new ToolTip();
            ToolTip tipMethod = new ToolTip();
            ToolTip tipComments = new ToolTip();
            ToolTip tipResultsGroup = new ToolTip();
            ToolTip tipInoculationMode = new ToolTip();
            ToolTip tipDilutionFactor = new ToolTip();
            ToolTip tipInoculatedVolume = new ToolTip();
            ToolTip tipThrToBack = new ToolTip();
            ToolTip tipAbsoluteMinDiameter = new ToolTip();
            ToolTip tipReload = new ToolTip();
            ToolTip tipValidArea = new ToolTip();
            ToolTip tipPlateDiameterLabel = new ToolTip();
            ToolTip tipPlateDiameter = new ToolTip();
            ToolTip tipPersistents = new ToolTip();
            ToolTip tipCreateResultsGroup = new ToolTip();

            tipClose.SetToolTip(btnCloseUpToRoot, Resources.tipReturnToControlPanel);
            tipPlay.SetToolTip(btnPlay, Resources.GetImageAndProcess);
            tipAccept.SetToolTip(lblAccept, Resources.SaveResults);
            tipDiscard.SetToolTip(lblDiscard, Resources.DiscardResults);
            tipSettings.SetToolTip(lblSettings, Resources.GoToMethodSettings);
            tipPlateId.SetToolTip(txtPlateIdentifier, Resources.tooltip_plateIdBox);
            tipMethod.SetToolTip(cmbMethod, Resources.tipCmbMethod);
            tipComments.SetToolTip(txtComments, Resources.tooltip_remarksBox);
            tipComments.SetToolTip(txtComments_2, Resources.tooltip_remarksBox);
            tipResultsGroup.SetToolTip(cmbResultsGroup, Resources.tooltip_resultsGroupCombo);
            tipInoculationMode.SetToolTip(cmbInoculationMode, Resources.tooltip_spiralModeCombo);
            tipDilutionFactor.SetToolTip(txtDilutionFactor, Resources.tooltip_dilutionFactorBox);
            tipInoculatedVolume.SetToolTip(txtInoculatedVolume, Resources.tooltip_inoculatedVolumeBox);
            tipThrToBack.SetToolTip(thrToBackBar, Resources.tipThresholdToBackground);
            tipAbsoluteMinDiameter.SetToolTip(tbAbsoluteMinDiameter, Resources.tipAbsoluteMinDiameter);
            tipReload.SetToolTip(btnReload, Resources.tipBtnReload);
            tipValidArea.SetToolTip(txtValidArea, Resources.tipValidAreaTextBox);
            tipPlateDiameterLabel.SetToolTip(plateDiameterLabel, Resources.tipPlateDiameter);
            tipPlateDiameter.SetToolTip(plateDiameterUpDown, Resources.tipPlateDiameter);
            tipPersistents.SetToolTip(btnMakeInputValuesPersistents, Resources.tipMakeInputValuesPersistent);
            tipCreateResultsGroup.SetToolTip(btnCreateResultsGroup, Resources.tipCreateResultGroup);
        }

        public override void ClearBindings()
        {
            // A call without an earlier SetBindings does nothing. The flag is cleared before any
            // other work, so a second call returns at once.
            if (!_bindingsHasBeenSet)
            {
                return;
            }
            _bindingsHasBeenSet = false;

            // Leaves the CountRun state that SetBindings set, and stops barcode reads from writing
            // a plate id while the screen is not bound.
            context.State = ProcessContext.ProcessState.Other;
            context.ImageCaptureContext.newBarcodeHasBeenRead -= new Action<string>(ImageCaptureContext_newBarcodeHasBeenRead);

            // Every binding added in SetBindings is removed here. Without this, the next
            // SetBindings would add a second binding to the same property, which WinForms rejects.
            txtDilutionFactor.DataBindings.Clear();
            lblDilutionFactor.DataBindings.Clear();
            txtInoculatedVolume.DataBindings.Clear();
            lblInoculatedVolume.DataBindings.Clear();
            cmbResultsGroup.DataBindings.Clear();
            cmbInoculationMode.DataBindings.Clear();
            txtComments.DataBindings.Clear();
            txtComments_2.DataBindings.Clear();
            txtValidArea.DataBindings.Clear();
            thrToBackBar.DataBindings.Clear();
            txtMethodDescription.DataBindings.Clear();
            plateDiameterUpDown.DataBindings.Clear();
            txtSmoothing.DataBindings.Clear();
            tbAbsoluteMinDiameter.DataBindings.Clear();
            scbClassMarkColor.DataBindings.Clear();
            txtPlateIdentifier.DataBindings.Clear();
            txtPlateIdentifier_copy.DataBindings.Clear();
            lblPlateIdentifier.DataBindings.Clear();
            lbl_PlateIdentifier_2.DataBindings.Clear();

            // Removing a handler with a new delegate works because delegates compare equal by
            // target and method. These lines mirror the += lines in SetBindings.
            cmbResultsGroup.SelectedIndexChanged -= new EventHandler(cmbResultsGroup_SelectedIndexChanged);
            cmbInoculationMode.SelectedIndexChanged -= new EventHandler(cmbInoculationMode_SelectedIndexChanged);
            cmbMethod.DataBindings.Clear();
            cmbMethod.SelectedIndexChanged -= new EventHandler(cmbMethod_SelectedIndexChanged);
            _modelView.PropertyChanged -= new PropertyChangedEventHandler(ModelView_PropertyChanged);
            _modelView_Worksheet.PropertyChanged -= new PropertyChangedEventHandler(_modelView_Worksheet_PropertyChanged);
            context.ExtTrigger -= new Action(ExternTrigger);
            txtPlateIdentifier.LostFocus -= new EventHandler(txtPlateIdentifier_LostFocus);
            lblValidArea.Click -= new EventHandler(lblValidArea_Click);
            txtValidArea.Enter -= new EventHandler(txtValidArea_Enter);
            txtDilutionFactor.Validating -= new CancelEventHandler(txtDilutionFactor_Validating);
            txtInoculatedVolume.Validating -= new CancelEventHandler(txtInoculatedVolume_Validating);
            srcWorksheet.PositionChanged -= new EventHandler(srcWorksheet_PositionChanged);
            srcWorksheet.DataSourceChanged -= new EventHandler(srcWorksheet_DataSourceChanged);

            // Undoes the EnableShowSelectedImage = true set at the end of SetBindings.
            Context.EnableShowSelectedImage = false;

            chkRemoteInputMode.DataBindings.Clear();
            btnPlay.DataBindings.Clear();
            lblWorksheetName.DataBindings.Clear();
            dgWorksheet.DataBindings.Clear();
            navPlateIdentifier.DataBindings.Clear();
            navPlateIdentifier.ToolStripCheckBox.DataBindings.Clear();
        }

        public override void SetBindings()
        {
            if (_bindingsHasBeenSet)
            {
                return;
            }
            _bindingsHasBeenSet = true;

            // Permissions and the minimum-diameter bar are set from the current method before the
            // model views exist.
            SetPermissions();
            ReadAbsoluteMinDiameterValue();

            if (_modelView == null)
            {
                _modelView = new ModelViews.ctrlColonyCount_MV(Context);
            }
            // The plate id is emptied on every binding, so each bound session starts without a
            // plate.
            _modelView.PlateId = string.Empty;

            if (_modelView_Worksheet == null)
            {
                _modelView_Worksheet = new ModelViews.WorkSheetDialog_MV(Context);
            }
            // Brings the radio buttons in line with the stored remote mode. The CheckedChanged
            // handlers attached in the constructor then write the same mode back.
            SetRadioButtonsRemoteInputMode();

            // Puts the shared context into the count-run state and recomputes the operation from
            // the ScaledMap step.
            context.State = ProcessContext.ProcessState.CountRun;
            context.SendToHome();
            Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);

            // ValueMember and DisplayMember are set before DataSource so the list binds with them.
            // The loop below preselects the current method before the SelectedIndexChanged handler
            // is attached further down, so the preselection does not run
            // cmbMethod_SelectedIndexChanged.
            cmbMethod.ValueMember = "Id";
            cmbMethod.DisplayMember = "name";
            cmbMethod.DataSource = _modelView.ExistingCountSettings;
            foreach (FlashGrow20.Data.Method method in cmbMethod.Items)
            {
                if (method.Id == context.MethodContext.CurrentMethod.Id)
                {
                    cmbMethod.SelectedItem = method;
                    break;
                }
            }

            cmbResultsGroup.ValueMember = "id";
            cmbResultsGroup.DisplayMember = "name";
            // The combo's DataSource property is bound to the method context's
            // ExistingResultGroups instead of being assigned once, so the list is re-read through
            // the binding.
            cmbResultsGroup.DataBindings.Add("DataSource", context.MethodContext, "ExistingResultGroups", false, DataSourceUpdateMode.OnPropertyChanged);
            foreach (FlashGrow20.Data.ResultsGroup resultsGroup in cmbResultsGroup.Items)
            {
                // The stored group id is converted with Convert.ToInt32 before it is compared with
                // the item ids. If nothing matches, the combo keeps its default selection.
                if (resultsGroup.id == Convert.ToInt32(context.MethodContext.CurrentMethod.resultsGroup.id))
                {
                    cmbResultsGroup.SelectedItem = resultsGroup;
                    break;
                }
            }

            cmbInoculationMode.ValueMember = "id";
            cmbInoculationMode.DisplayMember = "name";
            cmbInoculationMode.DataSource = _modelView.ExistingSpiralMode;
            foreach (FlashGrow20.Data.SpiralMode spiralMode in cmbInoculationMode.Items)
            {
                if (spiralMode.id == Convert.ToInt32(context.MethodContext.CurrentMethod.spiralMode.id))
                {
                    cmbInoculationMode.SelectedItem = spiralMode;
                    break;
                }
            }

            // The plate-id label and box take their colours and text from the model view. The same
            // bindings are repeated for the copies on the Results tab, so both tabs show one plate
            // id and one comment.
            lblPlateIdentifier.DataBindings.Add("ForeColor", _modelView, "LabelPlateIdColor", true, DataSourceUpdateMode.OnPropertyChanged);
            txtPlateIdentifier.DataBindings.Add("BackColor", _modelView, "TxtPlateIdentifierBackgroundColor", true, DataSourceUpdateMode.OnPropertyChanged);
            txtPlateIdentifier.DataBindings.Add("Text", _modelView, "PlateId", false, DataSourceUpdateMode.OnPropertyChanged);
            txtPlateIdentifier.LostFocus += new EventHandler(txtPlateIdentifier_LostFocus);
            txtComments.DataBindings.Add("Text", _modelView, "Comments", false, DataSourceUpdateMode.OnPropertyChanged);

            // The method can be changed only while the context reports NotRemoteInput.
            cmbMethod.DataBindings.Add("Enabled", Context, "NotRemoteInput", false, DataSourceUpdateMode.OnPropertyChanged);
            cmbMethod.SelectedIndexChanged += new EventHandler(cmbMethod_SelectedIndexChanged);
            txtMethodDescription.DataBindings.Add("Text", _modelView, "MethodDescription", false, DataSourceUpdateMode.OnPropertyChanged);

            // Each InputValue_* property enables or disables its input, and the selection handlers
            // pass the user's choice to the model view as an id.
            cmbResultsGroup.DataBindings.Add("Enabled", _modelView, "InputValue_Resultsgroup", false, DataSourceUpdateMode.OnPropertyChanged);
            cmbResultsGroup.SelectedIndexChanged += new EventHandler(cmbResultsGroup_SelectedIndexChanged);
            cmbInoculationMode.DataBindings.Add("Enabled", _modelView, "InputValue_SpiralMode", false, DataSourceUpdateMode.OnPropertyChanged);
            cmbInoculationMode.SelectedIndexChanged += new EventHandler(cmbInoculationMode_SelectedIndexChanged);

            lblDilutionFactor.DataBindings.Add("Visible", _modelView, "DilutionFactorIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtDilutionFactor.DataBindings.Add("Enabled", _modelView, "InputValue_DilutionFactor", false, DataSourceUpdateMode.OnPropertyChanged);
            // The dilution text reaches the model only on validation, not on each keystroke. The
            // Parse and Format handlers convert it with the invariant culture, and
            // txtDilutionFactor_Validating enforces the range.
            Binding dilutionFactorBinding = txtDilutionFactor.DataBindings.Add("Text", _modelView, "CurrentDilutionFactor", true, DataSourceUpdateMode.OnValidation);
            dilutionFactorBinding.Parse += new ConvertEventHandler(txtDilutionFactorBinding_Parse);
            dilutionFactorBinding.Format += new ConvertEventHandler(txtDilutionFactorBinding_Format);
            txtDilutionFactor.DataBindings.Add("Visible", _modelView, "DilutionFactorIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtDilutionFactor.Validating += new CancelEventHandler(txtDilutionFactor_Validating);

            lblInoculatedVolume.DataBindings.Add("Visible", _modelView, "InoculatedVolumeIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtInoculatedVolume.DataBindings.Add("Enabled", _modelView, "InputValue_InoculatedVolume", true, DataSourceUpdateMode.OnPropertyChanged);
            // Inoculated volume follows the same pattern as dilution: write on validation, convert
            // with the invariant culture, and check the range in the Validating handler.
            Binding inoculatedVolumeBinding = txtInoculatedVolume.DataBindings.Add("Text", _modelView, "CurrentInoculatedVolume", true, DataSourceUpdateMode.OnValidation);
            inoculatedVolumeBinding.Parse += new ConvertEventHandler(txtInoculatedVolumeBinding_Parse);
            inoculatedVolumeBinding.Format += new ConvertEventHandler(txtInoculatedVolumeBinding_Format);
            txtInoculatedVolume.DataBindings.Add("Visible", _modelView, "InoculatedVolumeIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtInoculatedVolume.Validating += new CancelEventHandler(txtInoculatedVolume_Validating);

            // Plate diameter and smoothing are pushed on every change, and
            // ModelView_PropertyChanged then reprocesses from ScaledMap.
            plateDiameterUpDown.DataBindings.Add("Enabled", _modelView, "InputValue_PlateDiameter", true, DataSourceUpdateMode.OnPropertyChanged);
            plateDiameterUpDown.DataBindings.Add("Value", _modelView, "PlateDiameter", false, DataSourceUpdateMode.OnPropertyChanged);
            txtSmoothing.DataBindings.Add("Enabled", _modelView, "InputValue_Smoothing", true, DataSourceUpdateMode.OnPropertyChanged);
            txtSmoothing.DataBindings.Add("Value", _modelView, "Smoothing", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_PlateIdentifier_2.DataBindings.Add("ForeColor", _modelView, "LabelPlateIdColor", true, DataSourceUpdateMode.OnPropertyChanged);
            txtPlateIdentifier_copy.DataBindings.Add("BackColor", _modelView, "TxtPlateIdentifierBackgroundColor", true, DataSourceUpdateMode.OnPropertyChanged);
            txtPlateIdentifier_copy.DataBindings.Add("Text", _modelView, "PlateId", false, DataSourceUpdateMode.OnPropertyChanged);
            txtComments_2.DataBindings.Add("Text", _modelView, "Comments", false, DataSourceUpdateMode.OnPropertyChanged);

            // The label shows the current method's threshold in brackets; a threshold of 50, for
            // example, appends " (50) ". The ThrToBack case of ModelView_PropertyChanged rewrites
            // this text.
            thrToBackLabel.Text = Resources.ThresholdToBackground + " (" + context.MethodContext.CurrentMethod.ThrToBack.ToString() + ") ";
            thrToBackBar.DataBindings.Add("Enabled", _modelView, "InputValue_ThresholdToBackground", true, DataSourceUpdateMode.OnPropertyChanged);
            thrToBackBar.DataBindings.Add("Value", _modelView, "ThrToBack", true, DataSourceUpdateMode.OnPropertyChanged);
            tbAbsoluteMinDiameter.DataBindings.Add("Enabled", _modelView, "InputValue_MinDiameter", true, DataSourceUpdateMode.OnPropertyChanged);
            // The lowercase 'color' is the SingleColorBox property that is bound to the mark
            // colour.
            scbClassMarkColor.DataBindings.Add("color", _modelView, "CurrentColonyClassMarkColor", true, DataSourceUpdateMode.OnPropertyChanged);

            lblValidArea.Click += new EventHandler(lblValidArea_Click);
            // The excluded fraction is displayed through FloatTo2Dec and read back through
            // _2DecToFloat, so the text carries a percent sign that the model value does not.
            Binding validAreaBinding = new Binding("Text", _modelView, "ExcludedFraction", true, DataSourceUpdateMode.OnPropertyChanged);
            validAreaBinding.Format += new ConvertEventHandler(FloatTo2Dec);
            validAreaBinding.Parse += new ConvertEventHandler(_2DecToFloat);
            txtValidArea.DataBindings.Add(validAreaBinding);
            txtValidArea.Enter += new EventHandler(txtValidArea_Enter);

            // The remote-input checkbox writes RemoteInput as soon as it changes. The worksheet
            // label follows the worksheet context's WorksheetName.
            chkRemoteInputMode.DataBindings.Add("Checked", _modelView_Worksheet, "RemoteInput", false, DataSourceUpdateMode.OnPropertyChanged);
            lblWorksheetName.DataBindings.Add("Text", Context.WorksheetContext, "WorksheetName", true, DataSourceUpdateMode.OnPropertyChanged);
            // Row moves and data-source swaps in srcWorksheet drive the worksheet loading path.
            srcWorksheet.PositionChanged += new EventHandler(srcWorksheet_PositionChanged);
            srcWorksheet.DataSourceChanged += new EventHandler(srcWorksheet_DataSourceChanged);
            // Play is enabled from IsPlayEnabled. Code that assigns IsPlayEnabled directly calls
            // Refresh_btnPlay afterwards to re-read this binding.
            btnPlay.DataBindings.Add("Enabled", _modelView, "IsPlayEnabled", false, DataSourceUpdateMode.OnPropertyChanged);

            // Model-view notifications, the external trigger and barcode reads are subscribed only
            // after all control bindings are in place.
            _modelView.PropertyChanged += new PropertyChangedEventHandler(ModelView_PropertyChanged);
            _modelView_Worksheet.PropertyChanged += new PropertyChangedEventHandler(_modelView_Worksheet_PropertyChanged);
            context.ExtTrigger += new Action(ExternTrigger);
            context.ResultViews = NewAppFG2.Data.ViewAdapter.getData(0, context.viewsData.storage, Context.MethodContext.Storage, Context);
            context.ImageCaptureContext.newBarcodeHasBeenRead += new Action<string>(ImageCaptureContext_newBarcodeHasBeenRead);

            // The results panel starts from the context's temporary count-result table. The
            // CountResults case of ModelView_PropertyChanged refreshes it later.
            dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
            dataDialogPanel1.Read();
            Context.EnableShowSelectedImage = true;
            tabCountRun.SelectedIndex = 0;
            PanelMain.Visible = true;

            // An operation without a valid result is cleared, so only a valid result carries over
            // into the bound screen.
            if (!Context.ImageCaptureContext.PlateOperation.ResultValid)
            {
                Context.ClearOperation();
            }

            // The worksheet grid and the navigator are usable only while no result waits for
            // accept or discard. The navigator's confirm checkbox is bound for both its Enabled
            // state and its Checked value.
            dgWorksheet.DataBindings.Add("Enabled", _modelView, "NoResultToAcceptOrDiscard", false, DataSourceUpdateMode.OnPropertyChanged);
            navPlateIdentifier.DataBindings.Add("Enabled", _modelView, "NoResultToAcceptOrDiscard", false, DataSourceUpdateMode.OnPropertyChanged);
            navPlateIdentifier.ToolStripCheckBox.DataBindings.Add("Enabled", _modelView, "IsPlateIdConfirmEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
            navPlateIdentifier.ToolStripCheckBox.DataBindings.Add("Checked", _modelView, "IsPlateIdConfirmed", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        private void SetPermissions()
        {
            // Without the ModeRemote permission, remote input is unchecked and disabled and every
            // worksheet button is disabled. With it, all of them are enabled.
            if (!Context.Permission.AccessPermissionCurrentUser("ModeRemote"))
            {
                chkRemoteInputMode.Checked = false;
                chkRemoteInputMode.Enabled = false;
                btnReadWorksheet.Enabled = false;
                btnCreateWorksheet.Enabled = false;
                btnDelete.Enabled = false;
                btnEditWorksheet.Enabled = false;
                btnImportWorksheet.Enabled = false;
                btnExportWorksheet.Enabled = false;
                return;
            }
            chkRemoteInputMode.Enabled = true;
            chkRemoteInputMode.Enabled = true;
            btnReadWorksheet.Enabled = true;
            btnCreateWorksheet.Enabled = true;
            btnDelete.Enabled = true;
            btnEditWorksheet.Enabled = true;
            btnImportWorksheet.Enabled = true;
            btnExportWorksheet.Enabled = true;
        }

        private void txtPlateIdentifier_LostFocus(object sender, EventArgs e)
        {
            // Warns only when all of these hold: the id is not blank, remote input is on in folder
            // or worksheet mode, there is no valid result, play is disabled, and the last lookup
            // did not find the plate.
            if (string.IsNullOrWhiteSpace(txtPlateIdentifier.Text))
            {
                return;
            }
            if (!_modelView_Worksheet.RemoteInput)
            {
                return;
            }

            ProcessContext.eRemoteInputMode mode = _modelView_Worksheet.RemoteInputMode;
            if (mode != ProcessContext.eRemoteInputMode.eFolder && mode != ProcessContext.eRemoteInputMode.eWorksheet)
            {
                return;
            }

            if (!Context.PlateOperation.ResultValid && !_modelView.IsPlayEnabled && RemoteSourceOrPlateItemNotFound)
            {
                MessageBox.Show(this, Resources.PlateIdNotFound, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void Refresh_navPlateIdentifier()
        {
            // Re-reads every binding on the navigator so its Enabled state shows the model value
            // right after code has set it.
            if (navPlateIdentifier != null)
            {
                foreach (Binding binding in navPlateIdentifier.DataBindings)
                {
                    binding.ReadValue();
                }
            }
        }

        private void Refresh_chkConfirm()
        {
            // Same re-read for the confirm checkbox; both its Enabled and Checked bindings are
            // refreshed.
            if (navPlateIdentifier != null && navPlateIdentifier.ToolStripCheckBox != null)
            {
                foreach (Binding binding in navPlateIdentifier.ToolStripCheckBox.DataBindings)
                {
                    binding.ReadValue();
                }
            }
        }

        private void Refresh_btnPlay()
        {
            // Same re-read for the play button's Enabled binding.
            if (btnPlay != null)
            {
                foreach (Binding binding in btnPlay.DataBindings)
                {
                    binding.ReadValue();
                }
            }
        }

        private void _modelView_Worksheet_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A RemoteInput change alters the remote tab's colour, so the headers are
                // repainted before the input source is re-evaluated.
                case "RemoteInput":
                    tabCountRun.Invalidate();
                    HandlePlateIdOrRemoteChanged();
                    break;
                // The mode can change from code rather than from the radio buttons, so the buttons
                // are synced before the source is re-evaluated.
                case "RemoteInputMode":
                    SetRadioButtonsRemoteInputMode();
                    HandlePlateIdOrRemoteChanged();
                    break;
            }
        }

        private void srcWorksheet_PositionChanged(object sender, EventArgs e)
        {
            try
            {
                // Moving to another row withdraws any earlier confirmation, and then the new row's
                // values are applied.
                _modelView.IsPlateIdConfirmed = false;
                LoadPlateValuesFromWorksheet();
            }
            catch (Exception ex)
            {
                // If a row fails to load, confirm and play stay disabled and the exception message
                // is shown.
                _modelView.IsPlateIdConfirmEnabled = false;
                Refresh_chkConfirm();
                _modelView.IsPlayEnabled = false;
                Refresh_btnPlay();
                MessageBox.Show(ex.Message, Application.ProductName);
            }
        }

        private void SetRadioButtonsRemoteInputMode()
        {
            ProcessContext.eRemoteInputMode mode = _modelView_Worksheet.RemoteInputMode;
            // The radio buttons change only when they disagree with the mode, so their
            // CheckedChanged handlers fire only on a real switch. A mode that is neither folder
            // nor worksheet leaves them as they are.
            if (mode == ProcessContext.eRemoteInputMode.eFolder)
            {
                if (rbWorksheet.Checked || !rbInputFolder.Checked)
                {
                    rbWorksheet.Checked = false;
                    rbInputFolder.Checked = true;
                }
            }
            else if (mode == ProcessContext.eRemoteInputMode.eWorksheet && (!rbWorksheet.Checked || rbInputFolder.Checked))
            {
                rbInputFolder.Checked = false;
                rbWorksheet.Checked = true;
            }
        }

        private double ControlTime(long timeOrigin, long currentTime)
        {
            // The division is done on longs before the result becomes a double, so any fraction is
            // dropped: a difference of 25,000 returns 2, not 2.5.
            return (currentTime - timeOrigin) / 10000L;
        }

        public void ImageCaptureContext_newBarcodeHasBeenRead(string obj)
        {
            // Barcode reads can arrive on another thread. Invoke runs this method again,
            // synchronously, on the UI thread before the plate id is touched.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => ImageCaptureContext_newBarcodeHasBeenRead(obj)));
                return;
            }

            // A barcode fills the plate id only while it is blank. An existing id is kept, and the
            // user is told it cannot be overwritten.
            if (string.IsNullOrWhiteSpace(Context.MethodContext.PlateId))
            {
                Context.MethodContext.PlateId = obj;
                return;
            }
            MessageBox.Show(Resources.AlertPlateIdCanNotBeOverrideByBarcode, Resources.Alert, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void txtDilutionFactor_Validating(object sender, CancelEventArgs e)
        {
            // Empty text fails the parse here, so the box cannot be left blank even though the
            // binding's Parse handler would accept blank text as null.
            double value;
            try
            {
                // Parsing uses the invariant culture, so a decimal comma such as "1,5" is
                // rejected. The Format handler below writes with the invariant culture as well.
                value = double.Parse(txtDilutionFactor.Text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                txtDilutionFactor.Undo();
                e.Cancel = true;
                return;
            }

            // The bounds come from the context, and a value equal to a bound is allowed. On any
            // failure, Undo reverts the last edit and Cancel keeps the focus in the box.
            if (value > Context.DilutionFactorMax)
            {
                MessageBox.Show(string.Format("{0} {1} {2}", Resources.ValuesOver, Context.DilutionFactorMax, Resources.AreNotAllowed));
                txtDilutionFactor.Undo();
                e.Cancel = true;
                return;
            }
            if (value < Context.DilutionFactorMin)
            {
                MessageBox.Show(string.Format("{0} {1} {2}", Resources.ValuesBelow, Context.DilutionFactorMin, Resources.AreNotAllowed));
                txtDilutionFactor.Undo();
                e.Cancel = true;
            }
        }

        private void txtDilutionFactorBinding_Parse(object sender, ConvertEventArgs e)
        {
            // Blank text becomes a null double? instead of failing. Values for any other target
            // type pass through unconverted.
            if (e.DesiredType == typeof(double?))
            {
                string text = (string)e.Value;
                if (string.IsNullOrWhiteSpace(text))
                {
                    e.Value = default(double?);
                    return;
                }
                e.Value = (double?)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }

        private void txtDilutionFactorBinding_Format(object sender, ConvertEventArgs e)
        {
            // Only string targets are converted, and a null value is shown as empty text.
            if (e.DesiredType == typeof(string))
            {
                double? value = (double?)e.Value;
                if (!value.HasValue)
                {
                    e.Value = string.Empty;
                    return;
                }
                // The invariant culture is used here, matching the invariant parse.
                e.Value = value.Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void txtInoculatedVolume_Validating(object sender, CancelEventArgs e)
        {
            // Same checks as the dilution box, against the context's inoculated-volume bounds.
            double value;
            try
            {
                value = double.Parse(txtInoculatedVolume.Text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                txtInoculatedVolume.Undo();
                e.Cancel = true;
                return;
            }

            if (value > Context.InoculatedVolumeMax)
            {
                MessageBox.Show(string.Format("{0} {1} {2}", Resources.ValuesOver, Context.InoculatedVolumeMax, Resources.AreNotAllowed));
                txtInoculatedVolume.Undo();
                e.Cancel = true;
                return;
            }
            if (value < Context.InoculatedVolumeMin)
            {
                MessageBox.Show(string.Format("{0} {1} {2}", Resources.ValuesBelow, Context.InoculatedVolumeMin, Resources.AreNotAllowed));
                txtInoculatedVolume.Undo();
                e.Cancel = true;
            }
        }

        private void txtInoculatedVolumeBinding_Parse(object sender, ConvertEventArgs e)
        {
            // Same conversion as the dilution Parse handler: blank text becomes null, and anything
            // else is parsed with the invariant culture.
            if (e.DesiredType == typeof(double?))
            {
                string text = (string)e.Value;
                if (string.IsNullOrWhiteSpace(text))
                {
                    e.Value = default(double?);
                    return;
                }
                e.Value = (double?)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }

        private void txtInoculatedVolumeBinding_Format(object sender, ConvertEventArgs e)
        {
            // Same as the dilution Format handler: null shows as empty text, and other values are
            // written with the invariant culture.
            if (e.DesiredType == typeof(string))
            {
                double? value = (double?)e.Value;
                if (!value.HasValue)
                {
                    e.Value = string.Empty;
                    return;
                }
                e.Value = value.Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void ExternTrigger()
        {
            // External triggers are queued with BeginInvoke, so the caller is not blocked while
            // processing runs on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(ExternTrigger));
                return;
            }

            // Does nothing unless play is enabled. Otherwise it processes the plate, shows the
            // Results tab and starts valid-area editing when manual correction is on.
            if (_modelView.IsPlayEnabled)
            {
                _modelView.ButtonPlay();
                tabCountRun.SelectedIndex = 1;
                ActivateValidAreaInteraction();
            }
        }

        private void FloatTo2Dec(object sender, ConvertEventArgs cevent)
        {
            if (cevent.DesiredType != typeof(string))
            {
                return;
            }
            // The excluded fraction is shown with two decimals and a percent sign, for example
            // 12.3456 → "12.35 %". The reverse parse strips the " %" suffix.
            cevent.Value = ((float)cevent.Value).ToString("0.00") + " %";
        }

        private void _2DecToFloat(object sender, ConvertEventArgs cevent)
        {
            // Removes every percent sign and trims, so "12.35 %" becomes "12.35". Parsing uses the
            // current culture, and any target type other than float or int is parsed as a double.
            string text = cevent.Value.ToString().Replace("%", "").Trim();
            if (cevent.DesiredType == typeof(float))
            {
                cevent.Value = float.Parse(text);
                return;
            }
            if (cevent.DesiredType == typeof(int))
            {
                cevent.Value = int.Parse(text);
                return;
            }
            cevent.Value = double.Parse(text);
        }

        private void cmbResultsGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast expects a ResultsGroup as the selection; the model view receives only its
            // id.
            _modelView.SelectedResultGroup = ((FlashGrow20.Data.ResultsGroup)cmbResultsGroup.SelectedItem).id;
        }

        private void cmbInoculationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            _modelView.SpiralModeSelectedItem = ((FlashGrow20.Data.SpiralMode)cmbInoculationMode.SelectedItem).id;
        }

        private void cmbMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The previous id is captured before asking the user, so a failed save can put the
            // combo back on it.
            long previousMethodId = Context.MethodContext.CurrentMethod.Id;
            // With a valid unsaved result, Yes saves it and No discards it before the switch. A
            // save returning a value below zero restores the previous method and stops.
            if (Context.PlateOperation.ResultValid)
            {
                if (MessageBox.Show(this, "Save the current operation results?", "Changing selected method", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (_modelView.ButtonSaveCount() < 0)
                    {
                        // The handler is detached while the selection is restored, so the rollback
                        // does not run this method again.
                        cmbMethod.SelectedIndexChanged -= new EventHandler(cmbMethod_SelectedIndexChanged);
                        cmbMethod.ValueMember = "Id";
                        cmbMethod.SelectedValue = previousMethodId;
                        cmbMethod.SelectedIndexChanged += new EventHandler(cmbMethod_SelectedIndexChanged);
                        return;
                    }
                }
                else
                {
                    _modelView.ButtonDiscardNotSavedCountRun();
                }
            }
            _modelView.MethodSelectedItem = ((FlashGrow20.Data.Method)cmbMethod.SelectedItem).Id;
        }

        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {
        }

        private void RefreshMethod()
        {
            // There is no break, so every item with the selected id is selected in turn and the
            // last match remains. The minimum-diameter bar is then re-read for the new method.
            foreach (object item in cmbMethod.Items)
            {
                if (((FlashGrow20.Data.Method)item).Id == _modelView.MethodSelectedItem)
                {
                    cmbMethod.SelectedItem = item;
                }
            }
            ReadAbsoluteMinDiameterValue();
        }

        private void LoadPlateValuesFromFolder()
        {
            // A missing folder or file disables play and marks the plate as not found, without
            // raising an error. Later failures throw ApplicationException for
            // HandlePlateIdOrRemoteChanged to show.
            if (!Directory.Exists(Context.ImageCaptureContext.SystemContext.RemoteInputFolder))
            {
                RemoteSourceOrPlateItemNotFound = true;
                _modelView.IsPlayEnabled = false;
                Refresh_btnPlay();
                return;
            }

            // The file name is the trimmed plate id plus .xml, so the id " P12 " looks for P12.xml
            // in the remote input folder.
            string fileName = Path.Combine(Context.ImageCaptureContext.SystemContext.RemoteInputFolder, _modelView.PlateId.Trim() + ".xml");
            if (!File.Exists(fileName))
            {
                RemoteSourceOrPlateItemNotFound = true;
                _modelView.IsPlayEnabled = false;
                Refresh_btnPlay();
                return;
            }
            // The flag is cleared as soon as the file exists, even if parsing below throws.
            RemoteSourceOrPlateItemNotFound = false;

            XmlDocument document = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            document.XmlResolver = null;
            try
            {
                document.Load(fileName);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Resources.MalformedFileMessageExeption, ex);
            }

            // The root element must be named plate, and plate_id and method_name must be its
            // direct children. A missing node makes InnerText throw, and that exception is
            // reported as not found.
            if (document.DocumentElement.Name != "plate")
            {
                throw new ApplicationException(Resources.RemoteInputBadFileFormat);
            }

            try
            {
                // Only the presence of plate_id is checked. Its text is discarded, and the id in
                // the box stays.
                _ = document.DocumentElement.SelectSingleNode("plate_id").InnerText;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Resources.PlateIdNotFound, ex);
            }
            _modelView.IsPlateIdValid = true;

            string methodName = null;
            try
            {
                methodName = document.DocumentElement.SelectSingleNode("method_name").InnerText;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Resources.MethodNotFound, ex);
            }

            bool methodFound = false;
            // Method names must match exactly, case included. The match becomes the context's
            // current method.
            foreach (FlashGrow20.Data.Method method in _modelView.ExistingCountSettings)
            {
                if (method.name == methodName)
                {
                    methodFound = true;
                    Context.MethodContext.SetCurrentMethodById(method.Id);
                    break;
                }
            }
            if (!methodFound)
            {
                throw new ApplicationException(Resources.MethodNotFound);
            }

            string inoculationMode = null;
            string inoculatedVolume = null;
            string dilutionFactor = null;
            string resultGroup = null;
            string thresholdToBackground = null;
            string absoluteMinDiameter = null;

            // Only direct children are scanned. Blank values are skipped, and a repeated element
            // overwrites the earlier one, so the last non-blank value wins. Unknown element names
            // are ignored.
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                switch (node.Name)
                {
                    case "inoculation_mode":
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            AssignValueOrThrowException(ref inoculationMode, node.Name, node.InnerText);
                        }
                        break;
                    case "inoculated_volume":
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            AssignValueOrThrowException(ref inoculatedVolume, node.Name, node.InnerText);
                        }
                        break;
                    case "dilution_factor":
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            AssignValueOrThrowException(ref dilutionFactor, node.Name, node.InnerText);
                        }
                        break;
                    case "result_group":
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            AssignValueOrThrowException(ref resultGroup, node.Name, node.InnerText);
                        }
                        break;
                    case "th_to_background":
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            AssignValueOrThrowException(ref thresholdToBackground, node.Name, node.InnerText);
                        }
                        break;
                    case "abs_min_diameter":
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            AssignValueOrThrowException(ref absoluteMinDiameter, node.Name, node.InnerText);
                        }
                        break;
                    case "plate_diameter":
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            // plate_diameter is parsed at once with the current culture. It is
                            // written to the model only when it differs from the current value, so
                            // an unchanged diameter causes no write.
                            double plateDiameter = _modelView.PlateDiameter;
                            AssignValueOrThrowException(ref plateDiameter, node.Name, double.Parse(node.InnerText));
                            if (_modelView.PlateDiameter != plateDiameter)
                            {
                                _modelView.PlateDiameter = plateDiameter;
                            }
                        }
                        break;
                }
            }

            // The mode is matched by name against the combo items. Selecting an item passes its id
            // to the model view through cmbInoculationMode_SelectedIndexChanged, and an unknown
            // name throws.
            if (!string.IsNullOrWhiteSpace(inoculationMode))
            {
                bool modeFound = false;
                foreach (FlashGrow20.Data.SpiralMode spiralMode in cmbInoculationMode.Items)
                {
                    if (inoculationMode == spiralMode.name)
                    {
                        modeFound = true;
                        cmbInoculationMode.SelectedItem = spiralMode;
                        break;
                    }
                }
                if (!modeFound)
                {
                    throw new ApplicationException(Resources.OutOfLimits + " inoculation_mode");
                }
            }

            float volume;
            // Unparseable numbers and parsed values of zero or less raise an out-of-limits error.
            if (!string.IsNullOrWhiteSpace(inoculatedVolume))
            {
                if (float.TryParse(inoculatedVolume, out volume) && volume > 0f)
                {
                    _modelView.CurrentInoculatedVolume = (double)volume;
                }
                else
                {
                    throw new ApplicationException(Resources.OutOfLimits + " inoculated_volume");
                }
            }

            float dilution;
            // Same rule as the volume: the value must parse and be positive, or an out-of-limits
            // error is thrown. Parsing uses the current culture.
            if (!string.IsNullOrWhiteSpace(dilutionFactor))
            {
                if (float.TryParse(dilutionFactor, out dilution) && dilution > 0f)
                {
                    _modelView.CurrentDilutionFactor = (double)dilution;
                }
                else
                {
                    throw new ApplicationException(Resources.OutOfLimits + " dilution_factor");
                }
            }

            if (!string.IsNullOrWhiteSpace(resultGroup))
            {
                // An unknown group name is ignored and the selection stays. There is no break, so
                // the last item with that name is chosen.
                foreach (FlashGrow20.Data.ResultsGroup group in cmbResultsGroup.Items)
                {
                    if (resultGroup == group.name)
                    {
                        cmbResultsGroup.SelectedItem = group;
                    }
                }
            }

            long threshold;
            // A threshold that does not parse as a whole number is ignored without an error. A
            // parsed value outside 0 to 100 throws.
            if (!string.IsNullOrWhiteSpace(thresholdToBackground) && long.TryParse(thresholdToBackground, out threshold))
            {
                if (threshold >= 0L && threshold <= 100L)
                {
                    _modelView.ThrToBack = threshold;
                }
                else
                {
                    throw new ApplicationException(Resources.OutOfLimits + " th_to_background");
                }
            }

            float minDiameter;
            // The bar stores twenty steps per unit: 1.5 becomes 30, and 0.99 becomes 19 because
            // the cast truncates. The scroll handler is then called directly, which copies the
            // value into the method and reprocesses.
            if (!string.IsNullOrWhiteSpace(absoluteMinDiameter) && float.TryParse(absoluteMinDiameter, out minDiameter))
            {
                if (minDiameter >= 0f && minDiameter <= 100f)
                {
                    tbAbsoluteMinDiameter.Value = (int)(minDiameter * 20f);
                    tbAbsoluteMinDiameter_Scroll(null, null);
                }
                else
                {
                    throw new ApplicationException(Resources.OutOfLimits + " abs_min_diameter");
                }
            }

            // Reaching this point means every value present in the file was applied, so play is
            // enabled.
            _modelView.IsPlayEnabled = true;
            Refresh_btnPlay();
        }

        private void LoadPlateValuesFromWorksheet()
        {
            // Runs only in remote worksheet mode. In any other mode the confirm and play state is
            // left alone.
            if (!_modelView_Worksheet.RemoteInput || _modelView_Worksheet.RemoteInputMode != ProcessContext.eRemoteInputMode.eWorksheet)
            {
                return;
            }

            if (srcWorksheet != null)
            {
                // Mono's CurrencyManager throws instead of giving no current row while the
                // position is outside the list (it is, while the data source is being replaced).
                DataRowView row = srcWorksheet.Position >= 0 && srcWorksheet.Position < srcWorksheet.Count ? srcWorksheet.Current as DataRowView : null;
                // Without a current row, the method falls through to the not-found state at the
                // end.
                if (row != null)
                {
                    // Comments are cleared, because each worksheet row starts a new plate.
                    _modelView.PlateId = row["Plate_Id"].ToString();
                    _modelView.Comments = string.Empty;

                    bool methodFound = false;
                    // The row's Method_Name must match an existing count setting by exact name.
                    foreach (FlashGrow20.Data.Method method in context.MethodContext.ExistingCountSettings)
                    {
                        if (method.name == row["Method_Name"].ToString())
                        {
                            Context.MethodContext.SetCurrentMethodById(method.Id);
                            methodFound = true;
                            break;
                        }
                    }
                    if (!methodFound)
                    {
                        throw new ApplicationException(Resources.MethodNotFound);
                    }

                    // Each optional column is applied only when the worksheet model view's
                    // InputValue_* flag allows it and the cell is not DBNull. An inoculation mode
                    // name with no matching combo item throws a bad-format error.
                    if (_modelView_Worksheet.InputValue_SpiralMode && row["Inoculation_Mode"] != DBNull.Value)
                    {
                        bool modeFound = false;
                        foreach (FlashGrow20.Data.SpiralMode spiralMode in cmbInoculationMode.Items)
                        {
                            if (spiralMode.name == row["Inoculation_Mode"].ToString())
                            {
                                cmbInoculationMode.SelectedItem = spiralMode;
                                modeFound = true;
                                break;
                            }
                        }
                        if (!modeFound)
                        {
                            throw new ApplicationException(Resources.RemoteInputBadFileFormat);
                        }
                    }

                    if (_modelView_Worksheet.InputValue_InoculatedVolume && row["Inoculated_Volume"] != DBNull.Value)
                    {
                        // The !(x > 0) test also rejects NaN. The value is parsed with the current
                        // culture and stored in the worksheet model view.
                        double volume = double.Parse(row["Inoculated_Volume"].ToString());
                        if (!(volume > 0d))
                        {
                            throw new ApplicationException(Resources.RemoteInputBadFileFormat);
                        }
                        _modelView_Worksheet.CurrentInoculatedVolume = volume;
                    }

                    if (_modelView_Worksheet.InputValue_DilutionFactor && row["Dilution_Factor"] != DBNull.Value)
                    {
                        double dilution = double.Parse(row["Dilution_Factor"].ToString());
                        if (!(dilution > 0d))
                        {
                            throw new ApplicationException(Resources.RemoteInputBadFileFormat);
                        }
                        _modelView_Worksheet.CurrentDilutionFactor = dilution;
                    }

                    // An unknown group name is ignored, as in the folder path.
                    if (_modelView_Worksheet.InputValue_Resultsgroup && row["Result_Group"] != DBNull.Value)
                    {
                        foreach (FlashGrow20.Data.ResultsGroup group in cmbResultsGroup.Items)
                        {
                            if (group.name == row["Result_Group"].ToString())
                            {
                                cmbResultsGroup.SelectedItem = group;
                                break;
                            }
                        }
                    }

                    if (_modelView_Worksheet.InputValue_ThresholdToBackground && row["Th_to_Background"] != DBNull.Value)
                    {
                        // The threshold is parsed with long.Parse and written as it stands; a
                        // non-numeric cell makes the parse throw.
                        _modelView.ThrToBack = long.Parse(row["Th_to_Background"].ToString());
                    }

                    if (_modelView_Worksheet.InputValue_MinDiameter && row["Abs_min_diameter"] != DBNull.Value)
                    {
                        try
                        {
                            double minDiameter = double.Parse(row["Abs_min_diameter"].ToString());
                            // The value is rounded, not truncated, so 0.99 gives 20 here where the
                            // folder path gives 19. Any exception, including the bar rejecting a
                            // value outside its range, becomes a bad-format error.
                            tbAbsoluteMinDiameter.Value = (int)Math.Round(20d * minDiameter);
                            tbAbsoluteMinDiameter_Scroll(null, null);
                        }
                        catch (Exception)
                        {
                            throw new ApplicationException(Resources.RemoteInputBadFileFormat);
                        }
                    }

                    if (_modelView_Worksheet.InputValue_PlateDiameter && row["Plate_diameter"] != DBNull.Value)
                    {
                        try
                        {
                            // The range accepted here is 40 to 100, while plateDiameterUpDown
                            // itself allows 40 to 90. If the control rejects a value, the
                            // assignment throws and the catch turns it into the same bad-format
                            // error.
                            double plateDiameter = double.Parse(row["Plate_diameter"].ToString());
                            if (plateDiameter < 40d || plateDiameter > 100d)
                            {
                                throw new ApplicationException(Resources.RemoteInputBadFileFormat);
                            }
                            plateDiameterUpDown.Value = (decimal)plateDiameter;
                        }
                        catch (Exception)
                        {
                            throw new ApplicationException(Resources.RemoteInputBadFileFormat);
                        }
                    }

                    // A row that loads enables the confirm checkbox but keeps play off;
                    // confirmation through the navigator checkbox, which is bound to
                    // IsPlateIdConfirmed, is a separate step.
                    RemoteSourceOrPlateItemNotFound = false;
                    _modelView.IsPlateIdConfirmEnabled = true;
                    Refresh_chkConfirm();
                    _modelView.IsPlayEnabled = false;
                    Refresh_btnPlay();
                    return;
                }
            }

            // No binding source or no current row: the plate is marked not found, and confirm and
            // play are disabled.
            RemoteSourceOrPlateItemNotFound = true;
            _modelView.IsPlateIdConfirmEnabled = false;
            Refresh_chkConfirm();
            _modelView.IsPlayEnabled = false;
            Refresh_btnPlay();
        }

        private void ModelView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps model-view property names to UI work. Most input changes reprocess from
            // ScaledMap, and the mark colour reprocesses from ShapeAnalysis. Names not listed here
            // are ignored.
            switch (e.PropertyName)
            {
                case "SpiralModeSelectedItem":
                    // Syncs the combo to the id held by the model view, then reprocesses from
                    // ScaledMap.
                    foreach (object item in cmbInoculationMode.Items)
                    {
                        if (((FlashGrow20.Data.SpiralMode)item).id == _modelView.SpiralModeSelectedItem)
                        {
                            cmbInoculationMode.SelectedItem = item;
                        }
                    }
                    context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
                    break;

                case "SelectedResultGroup":
                    foreach (object item in cmbResultsGroup.Items)
                    {
                        if (((FlashGrow20.Data.ResultsGroup)item).id == _modelView.SelectedResultGroup)
                        {
                            cmbResultsGroup.SelectedItem = item;
                        }
                    }
                    break;

                case "MethodSelectedItem":
                    RefreshMethod();
                    break;

                case "CountResults":
                    // During manual colony correction the existing rows are updated in place, so
                    // the panel keeps the same rows. Otherwise the whole table is replaced.
                    if (_modelView.ColonyCountInteraction)
                    {
                        DataTable countResults = Context.GetTempoTableFromCountResults();
                        foreach (DataRow row in dataDialogPanel1.DataSource.Rows)
                        {
                            // Single quotes in the class name are doubled for the DataTable.Select
                            // filter, so class A'1 gives Class = 'A''1'. Rows with no match, or
                            // with several, are left unchanged.
                            DataRow[] matches = countResults.Select("Class = '" + row["Class"].ToString().Replace("'", "''") + "'");
                            if (matches.Length == 1)
                            {
                                row["MarkColor"] = matches[0]["MarkColor"];
                                row["Count"] = matches[0]["Count"];
                                row["Estim."] = matches[0]["Estim."];
                                row["CFU/ml"] = matches[0]["CFU/ml"];
                                row["CountVol"] = matches[0]["CountVol"];
                                row["LowerLimit"] = matches[0]["LowerLimit"];
                                row["UpperLimit"] = matches[0]["UpperLimit"];
                                row["CFUWarning"] = matches[0]["CFUWarning"];
                                row["CFUAlarm"] = matches[0]["CFUAlarm"];
                                row["ContextState"] = matches[0]["ContextState"];
                            }
                        }
                    }
                    else
                    {
                        dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
                    }
                    dataDialogPanel1.Read();
                    // After Read, each RowBox in the panel gets RowBox_Enter, so entering a row
                    // can start manual correction of that result.
                    foreach (Control control in dataDialogPanel1.Controls)
                    {
                        if (control is DialogTools.RowBox)
                        {
                            control.Enter += new EventHandler(RowBox_Enter);
                        }
                    }
                    break;

                case "ValidAreaInteraction":
                    // A yellow label shows that valid-area editing is active; white shows that it
                    // is not.
                    if (_modelView.ValidAreaInteraction)
                    {
                        lblValidArea.BackColor = Color.Yellow;
                    }
                    else
                    {
                        lblValidArea.BackColor = Color.White;
                    }
                    break;

                case "ColonyCountInteraction":
                    if (!_modelView.ColonyCountInteraction)
                    {
                        // Leaving colony interaction clears the row highlights in the results
                        // panel.
                        dataDialogPanel1.ResetHighlights();
                    }
                    break;

                case "ThrToBack":
                    // The label repeats the current method's threshold, and processing restarts at
                    // ScaledMap.
                    thrToBackLabel.Text = Resources.ThresholdToBackground + " (" + context.MethodContext.CurrentMethod.ThrToBack.ToString() + ") ";
                    context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
                    break;

                case "PlateDiameter":
                    context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
                    break;

                case "Smoothing":
                    context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
                    break;

                case "CurrentColonyClassMarkColor":
                    // A mark-colour change reprocesses from ShapeAnalysis onward only.
                    Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ShapeAnalysis);
                    break;

                case "CurrentDilutionFactor":
                    context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
                    break;

                case "CurrentInoculatedVolume":
                    context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
                    break;

                case "InputValue_MinDiameter":
                    context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
                    break;

                case "PlateId":
                    // A plate-id change goes through the same dispatcher as remote-input changes.
                    HandlePlateIdOrRemoteChanged();
                    break;

                case "IsReprocessed":
                    // A reprocessed stored result is shown on the Results tab.
                    if (Context.MethodContext.IsReprocessed)
                    {
                        tabCountRun.SelectedIndex = 1;
                    }
                    break;
            }
        }

        private void HandlePlateIdOrRemoteChanged()
        {
            // The plate id is valid when it is not blank. Folder mode loads the XML for it,
            // worksheet mode aligns the worksheet with it, and without remote input play depends
            // on this validity alone.
            _modelView.IsPlateIdValid = !string.IsNullOrWhiteSpace(_modelView.PlateId);

            if (_modelView_Worksheet.RemoteInput)
            {
                if (_modelView_Worksheet.RemoteInputMode == ProcessContext.eRemoteInputMode.eFolder)
                {
                    // Folder mode needs no navigator. Load errors are shown to the user and leave
                    // play disabled.
                    navPlateIdentifier.BindingSource = null;
                    navPlateIdentifier.Visible = false;
                    try
                    {
                        LoadPlateValuesFromFolder();
                    }
                    catch (Exception ex)
                    {
                        _modelView.IsPlayEnabled = false;
                        Refresh_btnPlay();
                        MessageBox.Show(ex.Message, Application.ProductName);
                    }
                }
                else if (_modelView_Worksheet.RemoteInputMode == ProcessContext.eRemoteInputMode.eWorksheet)
                {
                    // Worksheet mode with no worksheet loaded: the navigator is hidden, the plate
                    // is marked not found, and confirm and play are off.
                    if (srcWorksheet.DataSource == null)
                    {
                        navPlateIdentifier.BindingSource = null;
                        navPlateIdentifier.Visible = navPlateIdentifier.BindingSource != null;
                        RemoteSourceOrPlateItemNotFound = true;
                        _modelView.IsPlateIdConfirmEnabled = false;
                        Refresh_chkConfirm();
                        _modelView.IsPlayEnabled = false;
                        Refresh_btnPlay();
                        return;
                    }

                    // First call after a worksheet is loaded: the navigator is attached and the
                    // current row is loaded.
                    if (navPlateIdentifier.BindingSource == null)
                    {
                        navPlateIdentifier.BindingSource = srcWorksheet;
                        navPlateIdentifier.Visible = navPlateIdentifier.BindingSource != null;
                        try
                        {
                            LoadPlateValuesFromWorksheet();
                        }
                        catch (Exception ex)
                        {
                            _modelView.IsPlateIdConfirmEnabled = false;
                            Refresh_chkConfirm();
                            _modelView.IsPlayEnabled = false;
                            Refresh_btnPlay();
                            MessageBox.Show(ex.Message, Application.ProductName);
                        }
                    }
                    else
                    {
                        // Later calls look up the typed id in the worksheet's Plate_Id column;
                        // Find returns -1 when the id is absent.
                        int position = srcWorksheet.Find("Plate_Id", _modelView.PlateId);
                        if (position < 0)
                        {
                            RemoteSourceOrPlateItemNotFound = true;
                            // Confirm and play are changed only while no result is pending, so
                            // typing an id does not disturb a result that awaits accept or
                            // discard.
                            if (_modelView.NoResultToAcceptOrDiscard)
                            {
                                _modelView.IsPlateIdConfirmEnabled = false;
                                Refresh_chkConfirm();
                                _modelView.IsPlateIdConfirmed = false;
                                Refresh_chkConfirm();
                                _modelView.IsPlayEnabled = false;
                                Refresh_btnPlay();
                            }
                        }
                        else
                        {
                            RemoteSourceOrPlateItemNotFound = false;
                            if (_modelView.NoResultToAcceptOrDiscard)
                            {
                                _modelView.IsPlateIdConfirmEnabled = true;
                                Refresh_chkConfirm();
                                _modelView.IsPlateIdConfirmed = false;
                                Refresh_chkConfirm();
                                _modelView.IsPlayEnabled = false;
                                Refresh_btnPlay();
                                // Moving Position raises PositionChanged, which loads that row
                                // into the model view.
                                srcWorksheet.Position = position;
                            }
                            else
                            {
                                _modelView.IsPlateIdConfirmEnabled = false;
                                Refresh_chkConfirm();
                            }
                        }
                    }
                }
            }
            else
            {
                // Without remote input there is no navigator, and play depends only on whether the
                // plate id is valid.
                navPlateIdentifier.BindingSource = null;
                navPlateIdentifier.Visible = false;
                _modelView.IsPlayEnabled = _modelView.IsPlateIdValid;
                Refresh_btnPlay();
            }
        }

        private void AssignValueOrThrowException(ref string target, string targetName, string value)
        {
            // Assigns the value, and rethrows any exception as an ApplicationException whose
            // message ends with the field name.
            try
            {
                target = value;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Resources.ErrorAssigningValue + " " + targetName, ex);
            }
        }

        private void AssignValueOrThrowException(ref double target, string targetName, double value)
        {
            // Double overload of the same wrapper, used for plate_diameter.
            try
            {
                target = value;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Resources.ErrorAssigningValue + " " + targetName, ex);
            }
        }

        private void thrToBackBar_MouseUp(object sender, MouseEventArgs e)
        {
            // Shows a wait cursor while the operation is reprocessed from PreProcess, once the
            // slider is released.
            Context.ChangeCursor.Invoke(Cursors.WaitCursor);
            Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.PreProcess);
            Context.ChangeCursor.Invoke(Cursors.Default);
        }

        private void labelSelectedColony_Click(object sender, EventArgs e)
        {
        }

        private void lblSettings_Click(object sender, EventArgs e)
        {
            // Without the btn_ColonyCountSettings permission, a message is shown, with an extra
            // line when the key is not valid, and the settings screen does not open.
            if (!Context.Permission.AccessPermissionCurrentUser("btn_ColonyCountSettings"))
            {
                if (Context.ValidKey)
                {
                    MessageBox.Show(Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
                    return;
                }
                MessageBox.Show(Resources.NotEnoughtPermissions + "\n" + Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
                return;
            }

            FlashGrow20.Data.MethodFiller_Storage filler = new FlashGrow20.Data.MethodFiller_Storage(Context.MethodContext.CurrentMethod.Id);
            // The stored method is loaded again and compared with the one in memory. A difference
            // means input values would be lost, and Cancel keeps this screen open.
            if (filler.fillMethod(Context.MethodContext.Storage).CompareTo(Context.MethodContext.CurrentMethod) != 0
                && MessageBox.Show(this, Resources.InputValuesWillBeLost, "SphereFlash®", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
            {
                return;
            }

            // The settings open as a child screen through OpeningSon.
            ctrlBase settings = new ctrlColonyCountSettings();
            OpeningSon(settings);
        }

        private void lblAccept_Click(object sender, EventArgs e)
        {
            try
            {
                // Saving a reprocessed stored result needs an explicit Yes from the user.
                if (Context.MethodContext.IsReprocessed
                    && MessageBox.Show(Resources.SavingFromStored, Application.ProductName, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                // A screen position taken from the parent and owner form, 20 pixels lower, is
                // passed to the model view before saving.
                _modelView.CtrlLeft = this.Parent.Left + Context.OwnerForm.Left;
                _modelView.CtrlTop = this.Parent.Top + Context.OwnerForm.Top + 20;
                // Whether a result existed before the save decides, below, whether the worksheet
                // moves on.
                bool hadValidResult = Context.PlateOperation.ResultValid;
                _modelView.ButtonSaveCount();
                // A save that clears the result returns to the first tab. In worksheet mode the
                // binding source then moves to the next row, and its PositionChanged handler loads
                // that row. At the last row, MoveNext keeps the position.
                if (!Context.PlateOperation.ResultValid)
                {
                    tabCountRun.SelectedIndex = 0;
                    if (hadValidResult && _modelView_Worksheet.RemoteInput
                        && _modelView_Worksheet.RemoteInputMode == ProcessContext.eRemoteInputMode.eWorksheet
                        && srcWorksheet != null)
                    {
                        srcWorksheet.MoveNext();
                    }
                }
                dataDialogPanel1.Read();
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                // SQLite errors show a fixed message, and the detail is written to the console.
                MessageBox.Show(this, Resources.ErrorSavingReviseResults, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Console.WriteLine(ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // These run after success or failure alike, so the navigator, confirm and play
            // controls match the new state.
            Refresh_navPlateIdentifier();
            Refresh_chkConfirm();
            HandlePlateIdOrRemoteChanged();
        }

        private void lblDiscard_Click(object sender, EventArgs e)
        {
            try
            {
                // Discards the unsaved run and returns to the input tab. The refresh calls below
                // run even if the discard throws.
                _modelView.ButtonDiscardNotSavedCountRun();
                tabCountRun.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            Refresh_navPlateIdentifier();
            Refresh_chkConfirm();
            HandlePlateIdOrRemoteChanged();
        }

        private void lblValidArea_Click(object sender, EventArgs e)
        {
            // Valid-area editing is allowed only under manual correction, and the focus moves to
            // the box.
            if (_modelView.ManualCorrection)
            {
                _modelView.ValidAreaInteraction = true;
                txtValidArea.Focus();
            }
        }

        public void txtValidArea_Enter(object sender, EventArgs e)
        {
            ActivateValidAreaInteraction();
        }

        private void ActivateValidAreaInteraction()
        {
            if (_modelView.ManualCorrection)
            {
                _modelView.ValidAreaInteraction = true;
            }
        }

        public void RowBox_Enter(object sender, EventArgs e)
        {
            // Plate interaction is stopped and all highlights are reset. With manual correction
            // on, the entered row becomes the selected result and is highlighted.
            Context.PlateOperation.DisableInteraction();
            dataDialogPanel1.ResetHighlights();
            if (_modelView.ManualCorrection)
            {
                int rowIndex = dataDialogPanel1.RowBoxIdx(sender as DialogTools.RowBox);
                _modelView.SelectedColonyCountResult = rowIndex;
                _modelView.ColonyCountInteraction = true;
                _modelView.HighlitedRowBox = (DialogTools.RowBox)sender;
                (sender as DialogTools.RowBox).SetHighlight(true);
            }
        }

        private void btnCloseUpToRoot_Click(object sender, EventArgs e)
        {
            // Closing is refused while a valid unsaved result exists. Otherwise the worksheet is
            // dropped before the model view closes and the screen is left.
            if (Context.PlateOperation.ResultValid)
            {
                MessageBox.Show(this, Resources.SaveOrDiscardToContinue, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            ClearWorksheet();
            _modelView.ButtonClose();
            Closing();
        }

        private void btnPlay_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block restores the cursor and shows the Results tab even when
                // processing throws.
                this.Cursor = Cursors.WaitCursor;
                this.Focus();
                _modelView.ButtonPlay();
                Refresh_btnPlay();
                Refresh_navPlateIdentifier();
                ActivateValidAreaInteraction();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
            finally
            {
                this.Cursor = Cursors.Default;
                tabCountRun.SelectedIndex = 1;
            }
        }

        private void tbAbsoluteMinDiameter_Scroll(object sender, EventArgs e)
        {
            // Bar steps are twentieths, so a value of 30 gives an absolute minimum diameter of
            // 1.50. The label shows it with two decimals, and processing restarts at BuildBlobs.
            context.MethodContext.CurrentMethod.AbsoluteMinDiameter = tbAbsoluteMinDiameter.Value / 20d;
            lblAbsoluteMinDiameter.Text = Resources.AbsoluteMinDiameter + " (" + context.MethodContext.CurrentMethod.AbsoluteMinDiameter.ToString("0.00") + ")";
            context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.BuildBlobs);
        }

        private void ReadAbsoluteMinDiameterValue()
        {
            // Minimum drops to 0 first so that a lower method value can be set, then rises to that
            // value, so the bar can only move up from it. For example, 1.25 sets 25 as both value
            // and minimum, which gives a range of 1.25 to 5.00 with the designer maximum of 100.
            tbAbsoluteMinDiameter.Minimum = 0;
            tbAbsoluteMinDiameter.Value = (int)Math.Round(context.MethodContext.CurrentMethod.AbsoluteMinDiameter * 20d);
            tbAbsoluteMinDiameter.Minimum = (int)Math.Round(context.MethodContext.CurrentMethod.AbsoluteMinDiameter * 20d);
            lblAbsoluteMinDiameter.Text = Resources.AbsoluteMinDiameter + " (" + context.MethodContext.CurrentMethod.AbsoluteMinDiameter.ToString("0.00") + ")";
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            try
            {
                // Any error from the reload is shown with its stack trace.
                _modelView.ButtonReload();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void txtValidArea_TextChanged(object sender, EventArgs e)
        {
        }

        private void btnSelectClassMarkColor_Click(object sender, EventArgs e)
        {
            _modelView.ButtonOpenSelectMarkColor();
        }

        private void btnMakeInputValuesPersistents_Click(object sender, EventArgs e)
        {
            // Permission check with the same message variants as the settings button.
            if (!Context.Permission.AccessPermissionCurrentUser("btn_MakeInputValuesPersistents"))
            {
                if (Context.ValidKey)
                {
                    MessageBox.Show(Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
                    return;
                }
                MessageBox.Show(Resources.NotEnoughtPermissions + "\n" + Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
                return;
            }

            Context.CurrentCursor = Cursors.WaitCursor;
            // Bindings are removed before saving and rebuilt in the finally block, so the screen
            // rebinds from the saved settings whether or not the save succeeds.
            ClearBindings();
            try
            {
                Context.SaveCountSettings();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.ErrorSavingMethod + "\n" + ex.Message);
            }
            finally
            {
                SetBindings();
            }
            Context.CurrentCursor = Cursors.Default;
        }

        private void btnCreateResultsGroup_Click(object sender, EventArgs e)
        {
            if (!Context.Permission.AccessPermissionCurrentUser("tabbar_resultsViewBar"))
            {
                if (Context.ValidKey)
                {
                    MessageBox.Show(Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
                    return;
                }
                MessageBox.Show(Resources.NotEnoughtPermissions + "\n" + Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
                return;
            }

            Context.CurrentCursor = Cursors.WaitCursor;
            // The current results-group id is kept, so the selection is restored after the group
            // list is refreshed, even if creating the group failed.
            int currentResultGroupId = Context.MethodContext.CurrentResultGroupId;
            try
            {
                Context.btnCreateResultsGroup();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.ErrorSavingMethod + "\n" + ex.Message);
            }
            Context.MethodContext.UpdateResultsGroup();
            Context.MethodContext.CurrentResultGroupId = currentResultGroupId;
            Context.CurrentCursor = Cursors.Default;
        }

        private void ClearWorksheet()
        {
            // Clears the worksheet in the context and in the binding source. Changing DataSource
            // raises DataSourceChanged, which rebinds the grid and re-evaluates remote input.
            context.WorksheetContext.Worksheet = null;
            context.WorksheetContext.WorksheetName = string.Empty;
            srcWorksheet.DataSource = null;
        }

        private void LoadWorksheet(string name)
        {
            // A blank name loads nothing. Otherwise the default view of the 'worksheet' table
            // becomes the binding source.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            context.WorksheetContext.Worksheet = context.WorksheetContext.getWorksheetFromDataBase(name);
            srcWorksheet.DataSource = context.WorksheetContext.Worksheet.Tables["worksheet"].DefaultView;
        }

        private void btnReadWorksheet_Click(object sender, EventArgs e)
        {
            // Refused while a result is pending. The dialog preselects the current worksheet, and
            // any answer other than OK keeps it.
            if (Context.PlateOperation.ResultValid)
            {
                MessageBox.Show(this, Resources.SaveOrDiscardToContinue, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            AuxiliaryForms.SelectWorksheet selectDialog = new AuxiliaryForms.SelectWorksheet(context.MethodContext.Storage);
            selectDialog.SelectedWorksheet = context.WorksheetContext.WorksheetName;
            if (selectDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            ClearWorksheet();
            LoadWorksheet(selectDialog.SelectedWorksheet);
        }

        private void btnCreateWorksheet_Click(object sender, EventArgs e)
        {
            // A new Permission object over the method storage checks the right to create
            // worksheets.
            NewAppFG2.Data.Permission permission = new NewAppFG2.Data.Permission(context.MethodContext.Storage, context);
            if (!permission.AccessPermissionCurrentUser("ctrl_btnCreateWorkSheet"))
            {
                string message = Resources.NotEnoughtPermissions;
                if (!Context.ValidKey)
                {
                    message = message + "\n" + Resources.ModeLiteActive;
                }
                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (Context.PlateOperation.ResultValid)
            {
                MessageBox.Show(this, Resources.SaveOrDiscardToContinue, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                // Barcode reads are detached while the dialog is open and reattached in the
                // finally block, so a scan cannot set this screen's plate id in the meantime.
                context.ImageCaptureContext.newBarcodeHasBeenRead -= new Action<string>(ImageCaptureContext_newBarcodeHasBeenRead);
                ClearWorksheet();
                AuxiliaryForms.EditWorksheet editDialog = new AuxiliaryForms.EditWorksheet(Context.MethodContext.Storage, null, context);
                // The dialog is shown only when the worksheet context holds a name once the dialog
                // has been built. The name is cleared afterwards, so no worksheet stays selected.
                if (!string.IsNullOrWhiteSpace(context.WorksheetContext.WorksheetName))
                {
                    editDialog.ShowDialog(this);
                    context.WorksheetContext.WorksheetName = string.Empty;
                }
            }
            finally
            {
                context.ImageCaptureContext.newBarcodeHasBeenRead += new Action<string>(ImageCaptureContext_newBarcodeHasBeenRead);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Resets the session timer before the permission check.
            Context.reInitSessionTimer();
            NewAppFG2.Data.Permission permission = new NewAppFG2.Data.Permission(context.MethodContext.Storage, context);
            if (!permission.AccessPermissionCurrentUser("ctrl_btnDeleteWorkSheet"))
            {
                if (Context.ValidKey)
                {
                    MessageBox.Show(Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
                    return;
                }
                MessageBox.Show(Resources.NotEnoughtPermissions + "\n" + Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
                return;
            }

            // If deleting leaves the context without a worksheet name, the grid's source is
            // dropped as well.
            _modelView_Worksheet.ButtonDeleteWorksheet();
            if (string.IsNullOrWhiteSpace(context.WorksheetContext.WorksheetName))
            {
                srcWorksheet.DataSource = null;
            }
        }

        private void btnEditWorksheet_Click(object sender, EventArgs e)
        {
            NewAppFG2.Data.Permission permission = new NewAppFG2.Data.Permission(context.MethodContext.Storage, context);
            if (!permission.AccessPermissionCurrentUser("ctrl_btnEditWorkSheet"))
            {
                string message = Resources.NotEnoughtPermissions;
                if (!Context.ValidKey)
                {
                    message = message + "\n" + Resources.ModeLiteActive;
                }
                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (Context.PlateOperation.ResultValid)
            {
                MessageBox.Show(this, Resources.SaveOrDiscardToContinue, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                context.ImageCaptureContext.newBarcodeHasBeenRead -= new Action<string>(ImageCaptureContext_newBarcodeHasBeenRead);
                AuxiliaryForms.SelectWorksheet selectDialog = new AuxiliaryForms.SelectWorksheet(context.MethodContext.Storage);
                selectDialog.SelectedWorksheet = context.WorksheetContext.WorksheetName;
                // A cancelled dialog or a blank selection edits nothing. After editing, the
                // worksheet name is cleared.
                if (selectDialog.ShowDialog(this) != DialogResult.Cancel && !string.IsNullOrWhiteSpace(selectDialog.SelectedWorksheet))
                {
                    ClearWorksheet();
                    AuxiliaryForms.EditWorksheet editDialog = new AuxiliaryForms.EditWorksheet(context.MethodContext.Storage, selectDialog.SelectedWorksheet, context);
                    editDialog.ShowDialog(this);
                    context.WorksheetContext.WorksheetName = string.Empty;
                }
            }
            finally
            {
                context.ImageCaptureContext.newBarcodeHasBeenRead += new Action<string>(ImageCaptureContext_newBarcodeHasBeenRead);
            }
        }

        private void btnImportWorksheet_Click(object sender, EventArgs e)
        {
            Context.reInitSessionTimer();
            NewAppFG2.Data.Permission permission = new NewAppFG2.Data.Permission(context.MethodContext.Storage, context);
            if (!permission.AccessPermissionCurrentUser("ctrl_btnImportWorkSheet"))
            {
                MessageBox.Show(Resources.NotEnoughtPermissions, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (Context.PlateOperation.ResultValid)
            {
                MessageBox.Show(this, Resources.SaveOrDiscardToContinue, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.AddExtension = true;
                openDialog.CheckFileExists = true;
                openDialog.DefaultExt = ".xml";
                // Offers Excel, XML and CSV files, with .xml as the default extension.
                openDialog.Filter = Resources.Excel8 + " (*.xls, *.xlsx)|*.xls;*.xlsx|XML files (*.xml)|*.xml|CSV (*.csv)|*.csv";
                openDialog.Title = Resources.SelectWorksheetToImport;
                if (openDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                ClearWorksheet();
                // The worksheet is saved to the database and bound only when the file yields a
                // 'worksheet' table with at least one row. Otherwise an import error message is
                // shown.
                context.WorksheetContext.getWorksheetFromFile(openDialog.FileName);
                if (context.WorksheetContext.Worksheet != null)
                {
                    DataTable worksheet = context.WorksheetContext.Worksheet.Tables["worksheet"];
                    if (worksheet != null && worksheet.Rows.Count > 0)
                    {
                        context.WorksheetContext.SaveWorksheetToDataBase();
                        srcWorksheet.DataSource = context.WorksheetContext.Worksheet.Tables["worksheet"].DefaultView;
                        return;
                    }
                }
                MessageBox.Show(Resources.ImposibleToImortWorksheet);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnExportWorksheet_Click(object sender, EventArgs e)
        {
            Context.reInitSessionTimer();
            NewAppFG2.Data.Permission permission = new NewAppFG2.Data.Permission(context.MethodContext.Storage, context);
            // Export is governed by the same ctrl_btnImportWorkSheet right as import.
            if (!permission.AccessPermissionCurrentUser("ctrl_btnImportWorkSheet"))
            {
                MessageBox.Show(Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
                return;
            }

            // The file name is the worksheet name plus .xlsx; with an empty name nothing is
            // written.
            if (context.WorksheetContext.WorksheetName != string.Empty)
            {
                context.WorksheetContext.writeToFile(context.WorksheetContext.WorksheetName + ".xlsx");
            }
        }

        private void srcWorksheet_DataSourceChanged(object sender, EventArgs e)
        {
            // Mono's grid makes its columns when it is bound, not when its binding source gets
            // another list.
            dgWorksheet.DataSource = null;
            dgWorksheet.DataSource = srcWorksheet;
            // A new or removed worksheet changes what the plate id is checked against, so the
            // remote state is evaluated again.
            HandlePlateIdOrRemoteChanged();
        }
    }
}
