/*
 * A worksheet panel that lets the user load, create, edit, import, export or delete a worksheet,
 * shows its rows in a grid, and drives the counting of the plates listed there. The public
 * constructor stores the process context, and SetBindings must run before use: it creates the
 * model view once, binds the controls to it and attaches the barcode, worksheet, combo, grid,
 * model-view and external-trigger handlers, which ClearBindings removes again. A scanned barcode
 * becomes the model view's PlateId, a "PlateId" change selects the grid row with that plate, and
 * the selected row's values are copied into the model view. Saving a count raises ResultSaved,
 * which moves the grid selection to the next row, and model-view property changes are mirrored
 * back into the combos, the method name and the count results panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FlashGrow20.Data;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Data;

namespace NewAppFG2.CustomControls
{
    /// <summary>
    /// Control that is able to perform operation on worksheets.
    /// </summary>
    public partial class DeleteMeWorksheet_Dialog : ctrlBase
    {
        /// <summary>
        /// Created on the first SetBindings call and reused by later calls; every handler and
        /// ClearBindings use it, so SetBindings has to run first.
        /// </summary>
        private WorkSheetDialog_MV _modelView;

        /// <summary>
        /// Builds the designer controls, then replaces their design-time texts with localized
        /// resource strings; only reachable through the public constructor, which chains to it.
        /// </summary>
        private DeleteMeWorksheet_Dialog()
        {
            InitializeComponent();
            lblWorksheetOperation.Text = NewAppFG2.Properties.Resources.WorksheetOperation;
            btnReadWorksheet.Text = NewAppFG2.Properties.Resources.ReadWorksheet;
            lblValidArea.Text = NewAppFG2.Properties.Resources.ValidArea;
            btnCreateWorksheet.Text = NewAppFG2.Properties.Resources.Create;
            btnEditWorksheet.Text = NewAppFG2.Properties.Resources.Edit;
            btnImportWorksheet.Text = NewAppFG2.Properties.Resources.Import;
            btnExportWorksheet.Text = NewAppFG2.Properties.Resources.Export;
            remarksLabel.Text = NewAppFG2.Properties.Resources.ValidArea;
            inoculatedVolumeLabel.Text = NewAppFG2.Properties.Resources.InoculatedVolume;
            spiralModeLabel.Text = NewAppFG2.Properties.Resources.InoculationMode;
            dilutionFactorLabel.Text = NewAppFG2.Properties.Resources.DilutionFactor;
            resultGroupLabel.Text = NewAppFG2.Properties.Resources.ResultsGroup;
            lblCurrentPlateId.Text = NewAppFG2.Properties.Resources.CurrentPlateId;
            lblCurrentMethodName.Text = NewAppFG2.Properties.Resources.CurrentMethodName;
            
        }

        /// <summary>
        /// Storage handed to the EditWorksheet dialogs.
        /// </summary>
        public IStorage Storage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteMeWorksheet_Dialog" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public DeleteMeWorksheet_Dialog (ProcessContext context) : this ()
        {
            // Read from the method context once, at construction; the other handlers read
            // Context.MethodContext.Storage at the time they run.
            Storage = context.MethodContext.Storage;
            this.context = context;
        }

        /// <summary>
        /// Clears the bindings.
        /// </summary>
        public override void ClearBindings ()
        {
            // Undoes SetBindings: the state goes back to Other and each handler added there is
            // removed here, because SetBindings adds them again on every call and a handler left
            // attached would then run twice per event.
            context.State = ProcessContext.ProcessState.Other;
            context.ImageCaptureContext.newBarcodeHasBeenRead -= ImageCaptureContext_newBarcodeHasBeenRead;

            context.WorksheetContext.PropertyChanged -= WorksheetContext_PropertyChanged;

            // The combos keep their DataSource here; SetBindings assigns it again.
            resultsGroupCombo.SelectedIndexChanged -= resultsGroupCombo_SelectedIndexChanged;
            spiralModeCombo.SelectedIndexChanged -= spiralModeCombo_SelectedIndexChanged;

            lblWorksheetName.DataBindings.Clear ();
            txtCurrentPlateId.DataBindings.Clear ();
            txtCurrentMethodName.DataBindings.Clear ();
            resultsGroupCombo.DataBindings.Clear ();
            spiralModeCombo.DataBindings.Clear ();
            inoculatedVolumeLabel.DataBindings.Clear ();
            txtInoculatedVolume.DataBindings.Clear ();
            dilutionFactorLabel.DataBindings.Clear ();
            txtDilutionFactor.DataBindings.Clear ();
            txtValidArea.DataBindings.Clear ();
            dgWorksheet.SelectionChanged -= dgWorksheet_SelectionChanged;
            txtValidArea.Enter -= txtValidArea_Enter;
            // Assumes _modelView is set, so this only works after at least one SetBindings call.
            _modelView.PropertyChanged -= ModelView_PropertyChanged;
            _modelView.ResultSaved -= NextRowInWorksheet;

            context.ExtTrigger -= ExternTrigger;
        }

        public override void SetBindings()
        {
            //first backs home to default so that the dialog is not cannibalizing it.
            context.SendToHome();
            // WorksheetName is cleared before WorksheetContext_PropertyChanged is attached, so
            // that handler does not react to this reset.
            context.State = ProcessContext.ProcessState.WorksheetOperation;
            context.WorksheetContext.WorksheetName = "";

            // Later SetBindings calls keep the existing model view and its values.
            if (_modelView == null)
            {
                _modelView = new WorkSheetDialog_MV(Context);

            }
            // Barcode events can come from another thread; the handler marshals itself onto the UI
            // thread.
            context.ImageCaptureContext.newBarcodeHasBeenRead += new Action<string>(ImageCaptureContext_newBarcodeHasBeenRead);

            _modelView.ResultSaved += NextRowInWorksheet;
            // With DataSourceUpdateMode.OnPropertyChanged, each change in a bound control is
            // written to the model view at once, not only when the control is validated.
            lblWorksheetName.DataBindings.Add("Text", _modelView, "WorksheetName", true, DataSourceUpdateMode.OnPropertyChanged);
            txtCurrentPlateId.DataBindings.Add("Text", _modelView, "PlateId", true, DataSourceUpdateMode.OnPropertyChanged);
            // Binds to the CurrentMethod object current at this moment; the "MethodSelectedItem"
            // case in ModelView_PropertyChanged sets the text directly when the method changes.
            txtCurrentMethodName.DataBindings.Add("Text", Context.MethodContext.CurrentMethod, "name");

            context.WorksheetContext.PropertyChanged += WorksheetContext_PropertyChanged;

            // ValueMember and DisplayMember are set before DataSource, so the items already show
            // their names when the list is attached.
            resultsGroupCombo.ValueMember = "id";
            resultsGroupCombo.DisplayMember = "name";
            resultsGroupCombo.DataSource = Context.MethodContext.ExistingResultGroups;
            
            resultsGroupCombo.DataBindings.Add("Enabled", _modelView, "InputValue_Resultsgroup", true, DataSourceUpdateMode.OnPropertyChanged);

            spiralModeCombo.DataBindings.Add("Enabled", _modelView, "InputValue_SpiralMode", true, DataSourceUpdateMode.OnPropertyChanged);

            inoculatedVolumeLabel.DataBindings.Add("Visible", _modelView, "InoculatedVolumeIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtInoculatedVolume.DataBindings.Add("Visible", _modelView, "InoculatedVolumeIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtInoculatedVolume.DataBindings.Add("Enabled", _modelView, "InputValue_InoculatedVolume", true, DataSourceUpdateMode.OnPropertyChanged);

            dilutionFactorLabel.DataBindings.Add("Visible", _modelView, "DilutionFactorIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtDilutionFactor.DataBindings.Add("Visible", _modelView, "DilutionFactorIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtDilutionFactor.DataBindings.Add("Enabled", _modelView, "InputValue_DilutionFactor", true, DataSourceUpdateMode.OnPropertyChanged);

            // Preselects the item whose id equals the current method's results-group id; with no
            // match the combo keeps the selection the data binding gave it. This runs before the
            // SelectedIndexChanged handlers are attached, so the preselection is not pushed into
            // the model view.
            foreach (ResultsGroup item in resultsGroupCombo.Items)
            {
                if (item.id == Convert.ToInt32(Context.MethodContext.CurrentMethod.resultsGroup.id))
                {
                    resultsGroupCombo.SelectedItem = item;
                    break;
                }
            }
            spiralModeCombo.ValueMember = "id";
            spiralModeCombo.DisplayMember = "name";
            spiralModeCombo.DataSource = _modelView.ExistingSpiralMode;
            
            foreach (SpiralMode item in spiralModeCombo.Items)
            {
                if (item.id == Convert.ToInt32(Context.MethodContext.CurrentMethod.spiralMode.id))
                {
                    spiralModeCombo.SelectedItem = item;
                    break;
                }
            }
            // Attached only after both preselections, so that setting them up does not overwrite
            // the model view's values.
            resultsGroupCombo.SelectedIndexChanged += resultsGroupCombo_SelectedIndexChanged;
            spiralModeCombo.SelectedIndexChanged += spiralModeCombo_SelectedIndexChanged;

            dgWorksheet.SelectionChanged += dgWorksheet_SelectionChanged;

            txtDilutionFactor.DataBindings.Add("Text", _modelView, "CurrentDilutionFactor", true, DataSourceUpdateMode.OnPropertyChanged);
            txtInoculatedVolume.DataBindings.Add("Text", _modelView, "CurrentInoculatedVolume", true, DataSourceUpdateMode.OnPropertyChanged);
            // Format "G2" shows ExcludedFraction with two significant digits, for example 0.4567
            // as "0.46" and 12.3 as "12"; string.Empty is the null value, so a null fraction shows
            // as an empty box.
            Binding b = new Binding ("Text", _modelView, "ExcludedFraction", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty, "G2");
            txtValidArea.DataBindings.Add (b);
            txtValidArea.Enter += txtValidArea_Enter;

            // Fills the count results panel on entry; the "CountResults" case reloads it later.
            dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults ();
            dataDialogPanel1.Read ();

            _modelView.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ModelView_PropertyChanged);
            context.ExtTrigger += ExternTrigger;
            context.ResultViews = Data.ViewAdapter.getData(0, context.viewsData.storage, context.MethodContext.Storage, context);
        }


        /// <summary>
        /// When raised off the UI thread, the handler calls itself again through Invoke, which
        /// waits for the UI thread, and returns, so the assignment runs once and on the UI thread.
        /// When the model view then reports "PlateId", ModelView_PropertyChanged selects the
        /// matching grid row.
        /// </summary>
        public void ImageCaptureContext_newBarcodeHasBeenRead(string obj)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() => { ImageCaptureContext_newBarcodeHasBeenRead(obj); }));
                return;
            }

            _modelView.PlateId = obj;
        }


        /// <summary>
        /// Entering the valid area box ends any colony-count interaction, so the
        /// "ColonyCountInteraction" case clears the panel's highlights. Only in manual correction
        /// mode does it start a valid-area interaction, which the "ValidAreaInteraction" case shows
        /// by painting the label yellow.
        /// </summary>
        public void txtValidArea_Enter(object sender, EventArgs e)
        {
            _modelView.ColonyCountInteraction = false;
            if (_modelView.ManualCorrection)
            {
                _modelView.ValidAreaInteraction = true;
            }
        }

        /// <summary>
        /// Uses BeginInvoke, so the raising thread does not wait for ButtonPlay to finish; it has
        /// the same effect as clicking lblPlay.
        /// </summary>
        private void ExternTrigger()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ExternTrigger));
                return;
            }
            _modelView.ButtonPlay();
        }

        /// <summary>
        /// Pushes the chosen group id into the model view; the "SelectedResultGroup" case in
        /// ModelView_PropertyChanged sets the combo from the model view, so the two stay in step.
        /// </summary>
        private void resultsGroupCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            _modelView.SelectedResultGroup = ((ResultsGroup)resultsGroupCombo.SelectedItem).id;
        }
        private void spiralModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
           _modelView.SpiralModeSelectedItem = ((SpiralMode)spiralModeCombo.SelectedItem).id;
        }

        private void WorksheetContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WorksheetName")
            {
                // A new worksheet name always rebinds the grid to the "worksheet" table of the
                // current data set, or clears it when no data set is loaded.
                dgWorksheet.DataSource = Context.WorksheetContext.Worksheet == null ? null : Context.WorksheetContext.Worksheet.Tables["worksheet"];
                // Copied after the grid is rebound; lblWorksheetName shows it through its binding.
                _modelView.WorksheetName = Context.WorksheetContext.WorksheetName;
            }
        }

        private void remarksLabel_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens the picker modally and clears the loaded worksheet first, so cancelling or
        /// choosing a blank name leaves no worksheet loaded. The grid is rebound only when the
        /// loaded data set has a "worksheet" table; otherwise this method leaves the grid's source
        /// as it was.
        /// </summary>
        private void btnReadWorksheet_Click(object sender, EventArgs e)
        {
            Form f = new NewAppFG2.CustomControls.AuxiliaryForms.SelectWorksheet(Context.MethodContext.Storage);
            f.ShowDialog ();
            Context.WorksheetContext.Worksheet = null;
            if (!string.IsNullOrWhiteSpace ((f as NewAppFG2.CustomControls.AuxiliaryForms.SelectWorksheet).SelectedWorksheet))
            {
                Context.WorksheetContext.Worksheet = Context.WorksheetContext.getWorksheetFromDataBase (
                (f as NewAppFG2.CustomControls.AuxiliaryForms.SelectWorksheet).SelectedWorksheet);
            }
            if (Context.WorksheetContext.Worksheet != null && Context.WorksheetContext.Worksheet.Tables.Contains ("worksheet"))
                dgWorksheet.DataSource = context.WorksheetContext.Worksheet.Tables["worksheet"];
        }

        /// <summary>
        /// Needs the "ctrl_btnCreateWorkSheet" permission. The barcode handler is detached while
        /// the dialog is in use and attached again on each of the three exits: the early return,
        /// the exception path and the normal end.
        /// </summary>
        private void btnCreateWorksheet_Click(object sender, EventArgs e)
        {
            Permission p = new Permission(Context.MethodContext.Storage, Context);

            if (p.AccessPermissionCurrentUser ("ctrl_btnCreateWorkSheet"))
            {
                try
                {
                    Context.ImageCaptureContext.newBarcodeHasBeenRead -= ImageCaptureContext_newBarcodeHasBeenRead;
                    Form f = new AuxiliaryForms.EditWorksheet(Storage, null, context);
                    // The name is checked after the dialog is constructed with the context; when
                    // it is empty or whitespace the dialog is disposed without being shown.
                    if (string.IsNullOrWhiteSpace (context.WorksheetContext.WorksheetName))
                    {
                        f.Dispose ();
                        Context.ImageCaptureContext.newBarcodeHasBeenRead += ImageCaptureContext_newBarcodeHasBeenRead;
                        return;
                    }
                    f.ShowDialog(this);
                    f.Dispose ();
                }
                catch (Exception ex)
                {
                    //if an exeption is thrown, barcode reading is restored in catch block
                    Context.ImageCaptureContext.newBarcodeHasBeenRead += ImageCaptureContext_newBarcodeHasBeenRead;
                    throw ex;
                }
                Context.ImageCaptureContext.newBarcodeHasBeenRead += ImageCaptureContext_newBarcodeHasBeenRead;
            }
            else
            {
                // Without a valid key the message adds the lite-mode line to the
                // missing-permission text.
                if (Context.ValidKey)
                {
                    MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions + "\n" + NewAppFG2.Properties.Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Offers Excel, XML and CSV files. A data set is shown and saved to the database only when
        /// it has a "worksheet" table with at least one row; otherwise a message appears, the grid
        /// is cleared and the name reset, which WorksheetContext_PropertyChanged answers by
        /// rebinding the grid. Any exception is shown with its message and stack trace.
        /// </summary>
        private void btnImportWorksheet_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog op = new OpenFileDialog();
                op.AddExtension = true;
                op.CheckFileExists = true;
                op.DefaultExt = ".xml";

                op.Filter =
               NewAppFG2.Properties.Resources.Excel8 + " (*.xls, *.xlsx)" + "|*.xls;*.xlsx" + "|" +
               "XML files (*.xml)" + "|*.xml" + "|" +
               "CSV (*.csv" + ")|*.csv";
                op.Title = NewAppFG2.Properties.Resources.SelectWorksheetToImport;
                if (op.ShowDialog(this) == DialogResult.OK)
                {
                    Context.WorksheetContext.getWorksheetFromFile(op.FileName);
                    if (Context.WorksheetContext.Worksheet != null && Context.WorksheetContext.Worksheet.Tables.Contains("worksheet") && Context.WorksheetContext.Worksheet.Tables["worksheet"].Rows.Count > 0)
                    {
                        dgWorksheet.DataSource = Context.WorksheetContext.Worksheet.Tables["worksheet"];
                        context.WorksheetContext.SaveWorksheetToDataBase();
                    }
                    else
                    {
                        MessageBox.Show(NewAppFG2.Properties.Resources.ImposibleToImortWorksheet);
                        dgWorksheet.DataSource = null;
                        context.WorksheetContext.WorksheetName = "";
                    }
                }
                op.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
            }
        }

        private void btnExportWorksheet_Click(object sender, EventArgs e)
        {
            // The file name is the worksheet name plus ".xls", for example "001" gives "001.xls".
            context.WorksheetContext.writeToFile(Context.WorksheetContext.WorksheetName + ".xls");
        }

        private void dgWorksheet_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the selection on the row whose Plate_Id equals the model view's PlateId. For
        /// example, with PlateId "P7" a click on row "P3" goes to TryToSelectCurrentPlateId, which
        /// reselects row "P7"; this raises the event again, and the first branch then loads P7's
        /// values.
        /// </summary>
        private void dgWorksheet_SelectionChanged(object sender, EventArgs e)
        {
             if (dgWorksheet.SelectedRows.Count > 0)
            {
                if (_modelView.PlateId != null && _modelView.PlateId.Equals(dgWorksheet.SelectedRows[0].Cells["Plate_Id"].Value.ToString()))
                {
                    // Stays 0 when no method in ExistingCountSettings has the row's Method_Name,
                    // and 0 is then passed on as the selected method.
                    long id = 0;
                    String mName = dgWorksheet.SelectedRows[0].Cells["Method_Name"].Value.ToString();
                    foreach (Method item in context.MethodContext.ExistingCountSettings)
                    {
                        if (item.name.Equals (mName))
                        {
                            id = item.Id;
                            break;
                        }
                    }

                    _modelView.MethodSelectedItem = id;

                    // Each cell is copied only when the model view marks that field as an input
                    // and the cell is not DBNull; float.Parse uses the current culture, so the
                    // cell text must use its decimal separator.
                    if (_modelView.InputValue_DilutionFactor && dgWorksheet.SelectedRows[0].Cells["Dilution_Factor"].Value != DBNull.Value)
                    {
                        _modelView.CurrentDilutionFactor = float.Parse(dgWorksheet.SelectedRows[0].Cells["Dilution_Factor"].Value.ToString());
                    }

                    if (_modelView.InputValue_InoculatedVolume && dgWorksheet.SelectedRows[0].Cells["Inoculated_Volume"].Value != DBNull.Value)
                    {
                        _modelView.CurrentInoculatedVolume = float.Parse(dgWorksheet.SelectedRows[0].Cells["Inoculated_Volume"].Value.ToString());
                    }

                    if (_modelView.InputValue_SpiralMode && dgWorksheet.SelectedRows[0].Cells["Inoculation_Mode"].Value != DBNull.Value)
                    {
                        foreach (SpiralMode item in Context.MethodContext.ExistingSpiralMode)
                        {
                            // string.Equals(object) is true only when the cell holds a string
                            // equal to the name.
                            if (item.name.Equals (dgWorksheet.SelectedRows[0].Cells["Inoculation_Mode"].Value))
                            {
                                _modelView.SpiralModeSelectedItem = item.id;
                                break;
                            }
                        }
                    }

                    if (_modelView.InputValue_Resultsgroup && dgWorksheet.SelectedRows [0].Cells["Result_Group"].Value != DBNull.Value)
                    {
                        foreach (ResultsGroup item in Context.MethodContext.ExistingResultGroups)
                        {
                            if (item.name.Equals (dgWorksheet.SelectedRows[0].Cells["Result_Group"].Value))
                            {
                                _modelView.SelectedResultGroup = item.id;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    TryToSelectCurrentPlateId();
                }
            }
        }

        /// <summary>
        /// Clears the selection and the flag first, so PlateIdIsSelected ends true only when a row
        /// with this plate id is found; the first such row is selected and focus moves to the plate
        /// id box. Selecting the row raises SelectionChanged, which then copies that row's values.
        /// </summary>
        private void TryToSelectCurrentPlateId()
        {
            dgWorksheet.ClearSelection();
            _modelView.PlateIdIsSelected = false;
            foreach (DataGridViewRow item in dgWorksheet.Rows)
            {
                if (item.Cells["Plate_Id"].Value.ToString().Equals(_modelView.PlateId))
                {
                    item.Selected = true;
                    txtCurrentPlateId.Select();
                    _modelView.PlateIdIsSelected = true;
                    break;
                }
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {
            // The close image in the caption bar ends the control through Closing.
            Closing();
        }

        private void btnEditWorksheet_Click(object sender, EventArgs e)
        {
            // A worksheet has to be loaded before it can be edited.
            if (string.IsNullOrWhiteSpace(Context.WorksheetContext.WorksheetName))
            {
                MessageBox.Show(NewAppFG2.Properties.Resources.LoadAWorksheet);
                return;
            }
            Permission p = new Permission(Context.MethodContext.Storage, Context);

            // Needs the "ctrl_btnEditWorkSheet" permission; barcode handling is paused during the
            // dialog just as in btnCreateWorksheet_Click.
            if (p.AccessPermissionCurrentUser ("ctrl_btnEditWorkSheet"))
            {
                try
                {
                    Context.ImageCaptureContext.newBarcodeHasBeenRead -= ImageCaptureContext_newBarcodeHasBeenRead;
                    Form f = new AuxiliaryForms.EditWorksheet(Storage, Context.WorksheetContext.WorksheetName, context);
                    // The dialog edits the table this grid shows: the grid lets it go until the
                    // dialog closes, so that no row is removed under its selection.
                    dgWorksheet.DataSource = null;
                    f.ShowDialog(this);
                    f.Dispose();
                    // Rebinds the grid to the worksheet table as it stands after the dialog.
                    dgWorksheet.DataSource = Context.WorksheetContext.Worksheet.Tables["worksheet"];
                }
                catch (Exception ex)
                {
                    Context.ImageCaptureContext.newBarcodeHasBeenRead += ImageCaptureContext_newBarcodeHasBeenRead;
                    throw ex;
                }
                Context.ImageCaptureContext.newBarcodeHasBeenRead += ImageCaptureContext_newBarcodeHasBeenRead;
            }
            else
            {
                if (Context.ValidKey)
                {
                    MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions + "\n" + NewAppFG2.Properties.Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
                }
            }
        }

        private void lblPlay_Click(object sender, EventArgs e)
        {
            // The same action that ExternTrigger starts from outside this control.
            _modelView.ButtonPlay();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the _modelView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ModelView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Maps the property names the model view raises to UI updates; a name without a case
            // is ignored.
            switch (e.PropertyName)
            {
                case "SpiralModeSelectedItem":
                    // Checks every item without stopping, so when several items share the id the
                    // last one stays selected.
                    foreach (object item in spiralModeCombo.Items)
                    {
                        if (((SpiralMode)item).id == _modelView.SpiralModeSelectedItem)
                        {
                             spiralModeCombo.SelectedItem = item;
                        }
                    }
                    break;
                case "SelectedResultGroup":

                    foreach (object item in resultsGroupCombo.Items)
                    {
                        if (((ResultsGroup)item).id == _modelView.SelectedResultGroup)
                        {
                            resultsGroupCombo.SelectedItem = item;
                        }
                    }
                    break;
                case "MethodSelectedItem":
                    // Set directly, because the binding made in SetBindings points to the method
                    // object that was current at that time.
                    txtCurrentMethodName.Text = Context.MethodContext.CurrentMethod.name;
                    break;
                case "CountResults":
                    // Reloads the panel, then attaches RowBox_Enter to each RowBox child so that
                    // entering a row can start a manual correction.
                    dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults ();
                    dataDialogPanel1.Read ();
                    foreach (Control item in dataDialogPanel1.Controls)
                    {
                        if (item is DialogTools.RowBox)
                        {
                            item.Enter += RowBox_Enter;
                        }
                    }
                    break;
                case "ValidAreaInteraction":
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
                        dataDialogPanel1.ResetHighlights ();
                    }
                    break;
                
                case "PlateId":
                    TryToSelectCurrentPlateId ();
                    break;
            }
        }

        /// <summary>
        /// Disables plate interaction and clears the highlights. In manual correction mode it then
        /// records the row index as the result to correct, marks a colony-count interaction and
        /// highlights the row; the "ColonyCountInteraction" case clears highlights only on false,
        /// so this highlight stays.
        /// </summary>
        public void RowBox_Enter(object sender, EventArgs e)
        {
            Context.PlateOperation.DisableInteraction ();
            dataDialogPanel1.ResetHighlights ();
            if(_modelView.ManualCorrection)
            {
                int rowIdx = dataDialogPanel1.RowBoxIdx(sender as DialogTools.RowBox);
                _modelView.SelectedColonyCountResult = rowIdx;
                _modelView.ColonyCountInteraction = true;
                (sender as DialogTools.RowBox).SetHighlight (true);
            }
        }

        private void lblAccept_Click(object sender, EventArgs e)
        {
            // After a save, the model view's ResultSaved event moves the grid on through
            // NextRowInWorksheet.
            _modelView.ButtonSaveCount();
        }

        /// <summary>
        /// Moves the selection down one row unless the last row is selected. With 5 rows, index 2
        /// becomes 3, and at index 4 nothing changes. The new selection raises SelectionChanged,
        /// which keeps it only if that row's Plate_Id matches PlateId and otherwise returns to the
        /// row that does.
        /// </summary>
        private void NextRowInWorksheet()
        {
            if (dgWorksheet.SelectedRows.Count > 0 && dgWorksheet.SelectedRows[0].Index < dgWorksheet.Rows.Count -1)
            {
                int rowIndex = dgWorksheet.SelectedRows[0].Index;
                dgWorksheet.Rows[rowIndex].Selected = false;
                dgWorksheet.Rows[rowIndex + 1].Selected = true;
            }
        }

        private void lblDiscard_Click(object sender, EventArgs e)
        {
            // Hands the unsaved count run to the model view to discard.
            _modelView.ButtonDiscardNotSavedCountRun();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The model view performs the delete; this control only forwards the click.
            _modelView.ButtonDeleteWorksheet();
        }
    }
}
