/*
 * Collects a colony count, either from an external counter device found on a port or typed by
 * hand, and saves it through a model view. SetBindings creates the model view once, binds the
 * boxes and combos to it, searches for a counter and hooks its events, then switches the process
 * state; ClearBindings undoes each of these, so the two are called as a pair. Device events are
 * re-sent to the UI thread before any control is touched. The shared DisableExternalCounter flag
 * keeps a second save dialog from opening while one is active. Combo handlers push ids into the
 * model view, and ModelView_PropertyChanged pushes them back and recomputes CFU/ml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;
using NewAppFG2.CommonTools.ModalDialogs;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Data;
using DotComm = NewAppFG2.DotComm;
using ResultsGroup = FlashGrow20.Data.ResultsGroup;
using Method = FlashGrow20.Data.Method;
using SpiralMode = FlashGrow20.Data.SpiralMode;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlColonyCountExternalCounter : ctrlBase
    {
        /// <summary>
        /// Null until the first SetBindings and not reset by ClearBindings, so its values carry
        /// over when the screen is left and shown again; every handler below assumes SetBindings
        /// has run.
        /// </summary>
        private ctrlColonyCountExternalCounter_MV _modelView;

        public ctrlColonyCountExternalCounter()
        {
            // Texts and tooltips are set after InitializeComponent so the resource strings replace
            // the designer's fixed texts.
            InitializeComponent();
            SetTexts();
            CreateToolTips();
        }

        private void CreateToolTips()
        {
            ToolTip ttAcceptExternalCounterValue = new ToolTip();
            ttAcceptExternalCounterValue.SetToolTip(btnAccept, Properties.Resources.tipBtnAcceptExternalCounter);
        }

        /// <summary>
        /// Replaces each label's designer text with resource text. lblInfoExternalCounter is not
        /// set here because SetBindings empties it and binds it to the model view's connection
        /// info.
        /// </summary>
        private void SetTexts()
        {
            lblExternalCounter.Text = Properties.Resources.ManualColonyCounter;
            lblOperationData.Text = Properties.Resources.OperationData;
            lblPlateIdentifier.Text = Properties.Resources.PlateIdentifierRequiered;
            lblMethod.Text = Properties.Resources.Method;
            lblComments.Text = Properties.Resources.Comments;
            lblRunData.Text = Properties.Resources.RunData;
            lblResultsGroup.Text = Properties.Resources.ResultsGroup;
            lblInoculationMode.Text = Properties.Resources.InoculationMode;
            lblDilutionFactor.Text = Properties.Resources.DilutionFactor;
            lblInoculatedVolume.Text = Properties.Resources.InoculatedVolume;
            lblResults.Text = Properties.Resources.Results;
            lblCount.Text = Properties.Resources.Count;
            lblConcentration.Text = Properties.Resources.Concentration;
        }

        /// <summary>
        /// Subscribed in SetBindings and removed in ClearBindings. A read raised off the UI thread
        /// is re-sent through Invoke, which waits until the UI thread has stored the id; the plate
        /// box then shows it through its Text binding.
        /// </summary>
        public void ImageCaptureContext_newBarcodeHasBeenRead(string obj)
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => ImageCaptureContext_newBarcodeHasBeenRead(obj)));
                return;
            }

            _modelView.PlateId = obj;
        }

        public override void ClearBindings()
        {

            // The process state and the dialog flag are reset first, so the next visit to this
            // screen starts with the counter enabled.
            context.State = ProcessContext.ProcessState.Other;
            Context.ImageCaptureContext.DisableExternalCounter = false;

            // Handlers are removed before the bindings are cleared, so no model view or combo
            // change reaches this control while it is being taken apart.
            _modelView.PropertyChanged -= ModelView_PropertyChanged;

            cmbResultsGroup.SelectedIndexChanged -= cmbResultsGroup_SelectedIndexChanged;
            cmbInoculationMode.SelectedIndexChanged -= cmbInoculationMode_SelectedIndexChanged;

            txtCount.DataBindings.Clear();
            txtCFUml.DataBindings.Clear();
            txtPlateIdentifier.DataBindings.Clear();
            txtComments.DataBindings.Clear();
            lblInfoExternalCounter.DataBindings.Clear();
            lblDilutionFactor.DataBindings.Clear();

            // The dilution and volume bindings are cleared whether or not a counter exists,
            // because SetBindings adds them whether or not a port was found.
            txtDilutionFactor.DataBindings.Clear();
            txtDilutionFactor.Validating -= txtDilutionFactor_Validating;

            txtInoculatedVolume.Validating -= txtInoculatedVolume_Validating;
            txtInoculatedVolume.DataBindings.Clear();
            lblInoculatedVolume.DataBindings.Clear();

            // Unhooking, disposing and nulling the counter makes the next SetBindings create a new
            // one and search the ports again.
            if (Context.ExternalCounter != null)
            {
                Context.ExternalCounter.ReadyToRead -= ExternalCounterReady;
                Context.ExternalCounter.ReceivedCount -= ExternalCounterCount;
                Context.ExternalCounter.ReceivedNow -= ExternalCounterNow;

                context.ExternalCounter.Dispose();
                Context.ExternalCounter = null;
            }

            cmbMethod.SelectedIndexChanged -= cmbMethod_SelectedIndexChanged;

            Context.ImageCaptureContext.newBarcodeHasBeenRead -= ImageCaptureContext_newBarcodeHasBeenRead;
        }

        /// <summary>
        /// Order matters: the combos get their selection before their change handlers are hooked
        /// near the end, so loading them does not write back into the model view, and the process
        /// state changes only after the method settings are in place.
        /// </summary>
        public override void SetBindings()
        {
            lblInfoExternalCounter.Text = "";

            // The model view is built once and reused on later calls.
            if (_modelView == null)
            {
                _modelView = new ctrlColonyCountExternalCounter_MV(Context);
            }

            _modelView.PropertyChanged += ModelView_PropertyChanged;

            txtPlateIdentifier.DataBindings.Add("BackColor", _modelView, "TxtPlateIdentifierBackgroundColor", true, DataSourceUpdateMode.OnPropertyChanged);
            txtPlateIdentifier.DataBindings.Add("Text", _modelView, "PlateId", false, DataSourceUpdateMode.OnPropertyChanged);

            txtComments.DataBindings.Add("Text", _modelView, "Comments", false, DataSourceUpdateMode.OnPropertyChanged);

            cmbMethod.ValueMember = "id";
            cmbMethod.DisplayMember = "name";
            // Setting DataSource fills Items, so the loop below can select the current method by
            // Id; if no Id matches, the combo keeps the item DataSource selected.
            cmbMethod.DataSource = _modelView.ExistingCountSettings;

            foreach (Method methodItem in cmbMethod.Items)
            {
                if (methodItem.Id == context.MethodContext.CurrentMethod.Id)
                {
                    cmbMethod.SelectedItem = methodItem;
                    break;
                }
            }

            // An existing counter is reused. Otherwise each candidate port is tested and the first
            // that passes is used; with none, the counter is disposed and nulled and a message is
            // shown, and the screen still works for typed counts.
            if (Context.ExternalCounter == null)
            {
                Context.ExternalCounter = new DotComm();
                List<string> listOfCandidatePorts = Context.ExternalCounter.GetListOfCandidatePorts();
                string candidPort = SelectPortFromAvailablePorts(listOfCandidatePorts);
                if (candidPort != string.Empty)
                {
                    Context.ExternalCounter.SetPort(candidPort);

                    Context.ExternalCounter.ReadyToRead += ExternalCounterReady;
                    Context.ExternalCounter.ReceivedCount += ExternalCounterCount;
                    Context.ExternalCounter.ReceivedNow += ExternalCounterNow;
                }
                else
                {
                    Context.ExternalCounter.Dispose();
                    Context.ExternalCounter = null;
                    MessageBox.Show(Properties.Resources.ThereIsNotExternalCounter, "SphereFlash®", MessageBoxButtons.OK);
                }
            }

            cmbInoculationMode.ValueMember = "id";
            cmbInoculationMode.DisplayMember = "name";
            cmbInoculationMode.DataSource = _modelView.ExistingSpiralMode;

            // The current spiral mode id is converted with Convert.ToInt32 before being compared
            // with the item's id.
            foreach (SpiralMode spiralModeItem in cmbInoculationMode.Items)
            {
                if (spiralModeItem.id == Convert.ToInt32(context.MethodContext.CurrentMethod.spiralMode.id))
                {
                    cmbInoculationMode.SelectedItem = spiralModeItem;
                    break;
                }
            }

            //this is done after all other settings to we make sure the Flash detects the change and does not capture the image (being automatically done when a settings are set using the method communications backend)
            //and interferes with the camera returning to the previous configuration for the count.
            context.State = ProcessContext.ProcessState.ExternalCounter;

            // No stored group is selected here; the combo keeps whatever DataSource selects until
            // the model view raises SelectedResultGroup.
            cmbResultsGroup.DataSource = Context.MethodContext.ExistingResultGroups;
            cmbResultsGroup.DisplayMember = "name";
            cmbResultsGroup.SelectedIndexChanged += cmbResultsGroup_SelectedIndexChanged;

            lblInfoExternalCounter.DataBindings.Add("Text", _modelView, "ConnectionInfo", true, DataSourceUpdateMode.OnPropertyChanged);

            txtCount.DataBindings.Add("Text", _modelView, "CountValue", true, DataSourceUpdateMode.OnPropertyChanged);
            // CFU/ml is display-only (Never writes back) and uses scientific format, so 12345
            // shows as 1.23E+004; a null value shows as an empty string.
            txtCFUml.DataBindings.Add("Text", _modelView, "CFUml", true, DataSourceUpdateMode.Never, string.Empty, "0.00E+000");

            lblDilutionFactor.DataBindings.Add("Visible", _modelView, "DilutionFactorIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);

            // With OnValidation the typed text reaches the model view only when the box is
            // validated, while Enabled and Visible follow model view flags as soon as they change.
            txtDilutionFactor.DataBindings.Add("Text", _modelView, "CurrentDilutionFactor", false, DataSourceUpdateMode.OnValidation);
            txtDilutionFactor.DataBindings.Add("Enabled", _modelView, "InputValue_DilutionFactor", false, DataSourceUpdateMode.OnPropertyChanged);
            txtDilutionFactor.DataBindings.Add("Visible", _modelView, "DilutionFactorIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);
            txtDilutionFactor.Validating += txtDilutionFactor_Validating;

            lblInoculatedVolume.DataBindings.Add
                ("Visible", _modelView, "InoculatedVolumeIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);

            txtInoculatedVolume.Validating += txtInoculatedVolume_Validating;
            txtInoculatedVolume.DataBindings.Add("Text", _modelView, "CurrentInoculatedVolume", true, DataSourceUpdateMode.OnValidation);
            txtInoculatedVolume.DataBindings.Add("Enabled", _modelView, "InputValue_InoculatedVolume", true, DataSourceUpdateMode.OnPropertyChanged);
            txtInoculatedVolume.DataBindings.Add("Visible", _modelView, "InoculatedVolumeIsVisible", true, DataSourceUpdateMode.OnPropertyChanged);

            cmbInoculationMode.SelectedIndexChanged += cmbInoculationMode_SelectedIndexChanged;
            cmbMethod.SelectedIndexChanged += cmbMethod_SelectedIndexChanged;

            Context.ImageCaptureContext.newBarcodeHasBeenRead += ImageCaptureContext_newBarcodeHasBeenRead;

            txtPlateIdentifier.Focus();
        }

        /// <summary>
        /// Answers the counter's ready event by asking it for a count. It touches no control, so it
        /// does not switch threads.
        /// </summary>
        void ExternalCounterReady()
        {
            Context.ExternalCounter.SendCountRequest();
        }

        /// <summary>
        /// Reads the box as a number. Text that is not one is refused with a message, the last
        /// edit is undone and the focus stays in the box.
        /// </summary>
        private static bool ReadNumber(TextBox box, CancelEventArgs e, out double value)
        {
            try
            {
                value = Convert.ToDouble(box.Text);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                box.Undo();
                e.Cancel = true;
                value = 0;
                return false;
            }
        }

        /// <summary>
        /// Refuses non-numbers, then clamps the value into the context's dilution range. Cancelling
        /// keeps the focus in the box, so the clamped value is seen before leaving.
        /// </summary>
        private void txtDilutionFactor_Validating(object sender, CancelEventArgs e)
        {

            double value;
            if (!ReadNumber((TextBox)sender, e, out value))
                return;

            if (value > Context.DilutionFactorMax)
            {
                MessageBox.Show
                    (Properties.Resources.ValuesOver + " " + Context.DilutionFactorMax.ToString() + " " + Properties.Resources.AreNotAllowed);
                ((TextBox)sender).Text = Context.DilutionFactorMax.ToString();
                e.Cancel = true;
            }
            // The box is parsed again instead of using value, so after a clamp to the maximum this
            // check sees the maximum. With a maximum of 1000, typing 5000 leaves 1000 in the box
            // and then compares 1000 with the minimum.
            if (Convert.ToDouble(((TextBox)sender).Text) < Context.DilutionFactorMin)
            {
                MessageBox.Show
                    (Properties.Resources.ValuesBelow + " " + Context.DilutionFactorMin.ToString() + " " + Properties.Resources.AreNotAllowed);
                ((TextBox)sender).Text = Context.DilutionFactorMin.ToString();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Same parse-then-clamp steps as the dilution box, using the context's inoculated volume
        /// range.
        /// </summary>
        private void txtInoculatedVolume_Validating(object sender, CancelEventArgs e)
        {
            double value;
            if (!ReadNumber((TextBox)sender, e, out value))
                return;

            if (value > Context.InoculatedVolumeMax)
            {
                MessageBox.Show
                    (Properties.Resources.ValuesOver + " " + Context.InoculatedVolumeMax.ToString() + " " + Properties.Resources.AreNotAllowed);
                ((TextBox)sender).Text = Context.InoculatedVolumeMax.ToString();
                e.Cancel = true;
            }
            if (Convert.ToDouble(((TextBox)sender).Text) < Context.InoculatedVolumeMin)
            {
                MessageBox.Show
                    (Properties.Resources.ValuesBelow + " " + Context.InoculatedVolumeMin.ToString() + " " + Properties.Resources.AreNotAllowed);
                ((TextBox)sender).Text = Context.InoculatedVolumeMin.ToString();
                e.Cancel = true;
            }
        }

        private void ExternalCounterCount(int val, string sequence, int result, string message)
        {
            // The dialog position is stored from the parent and owner form, 20 pixels lower:
            // parent Left 10 and form Left 300 give CtrlLeft 310.
            _modelView.CtrlLeft = Parent.Left + Context.OwnerForm.Left;
            _modelView.CtrlTop = Parent.Top + Context.OwnerForm.Top + 20;
            // Device events may come from another thread; BeginInvoke re-runs this method on the
            // UI thread without making the device side wait.
            if (InvokeRequired)
            {
                Action callCount = () => ExternalCounterCount(val, sequence, result, message);
                BeginInvoke(callCount);
                return;
            }

            // A zero result is a usable count; any other result shows the SequenceRepeated text
            // and the device's message.
            if (result == 0)
            {
                // A count arriving while the flag is set is dropped, so it never opens a second
                // dialog.
                if (Context.ImageCaptureContext.DisableExternalCounter) { return; }

                // The flag is set before the dialog opens. Cancel, a count the model view refuses
                // and a failed result clear it again. After OK it stays set, and ClearBindings
                // clears it when the screen is left.
                Context.ImageCaptureContext.DisableExternalCounter = true;

                // SetCount returning false means the model view refused the count; no dialog
                // opens.
                if (_modelView.SetCount(val, sequence))
                {
                    // The dialog starts from the current method's spiral mode, volume and dilution
                    // together with the count just stored in the model view; only OK saves.
                    using (var calculateCountDialog = new SaveExternalCountDialog
                    (Context.MethodContext.CurrentMethod.spiralMode,
                        _modelView.CountValue,
                        Context.MethodContext.CurrentMethod.inoculatedVolume,
                        Context.MethodContext.CurrentMethod.dilutionFactor,
                        Context))
                    {
                        calculateCountDialog.TopMost = false;
                        calculateCountDialog.BringToFront();
                        switch (calculateCountDialog.ShowDialog())
                        {
                            case DialogResult.OK:

                                _modelView.BtnSave();
                                break;

                            case DialogResult.Cancel:

                                Context.ImageCaptureContext.DisableExternalCounter = false;
                                break;
                        }
                    }
                }
                else
                    Context.ImageCaptureContext.DisableExternalCounter = false;
            }
            else
            {
                Context.ImageCaptureContext.DisableExternalCounter = false;
                MessageBox.Show(Properties.Resources.SequenceRepeated + "\n" + message, "SphereFlash®", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Handles the device's intermediate counts: they go to the model view as a temporary count
        /// with no dialog and no flag check. A failed result shows the device's message alone.
        /// </summary>
        private void ExternalCounterNow(int val, string sequence, int result, string message)
        {
            if (InvokeRequired)
            {
                Action callCount = () => ExternalCounterNow(val, sequence, result, message);
                BeginInvoke(callCount);
                return;
            }

            if (result == 0)
            {
                _modelView.SetTemporaryCount(val, sequence);
            }
            else
            {
                MessageBox.Show(message, "SphereFlash®", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Takes the text between the parentheses: "Counter (COM3)" splits into "Counter ", "COM3"
        /// and "", and parts[1] is "COM3". Text without both parentheses, such as "COM4", is
        /// returned as is.
        /// </summary>
        private string GetCommNameFromString(string str)
        {
            var commName = str;
            if ((str.Contains("(") & str.Contains(")")))
            {
                char[] delimiters = new[] { '(', ')' };
                var parts = str.Split(delimiters);
                commName = parts[1];
            }

            return commName;
        }

        /// <summary>
        /// Returns the first port, in list order, whose name passes TestPort, or an empty string
        /// when the list is empty or no port answers; SetBindings treats the empty string as no
        /// counter. The one-port case gives the same result as the loop would.
        /// </summary>
        private string SelectPortFromAvailablePorts(List<string> AvailablePorts)
        {
            var commPortStr = string.Empty;
            var index = AvailablePorts.Count;
            switch (index)
            {
                case 0:
                    {
                        commPortStr = string.Empty;
                        break;
                    }
                case 1:
                    {
                        if (Context.ExternalCounter.TestPort(GetCommNameFromString(AvailablePorts[0])))
                        {
                            commPortStr = GetCommNameFromString(AvailablePorts[0]);
                        }

                        break;
                    }
                default:
                    {
                        foreach (string portName in AvailablePorts)
                        {
                            if (Context.ExternalCounter.TestPort(GetCommNameFromString(portName)))
                            {
                                commPortStr = GetCommNameFromString(portName);
                                break;
                            }
                        }

                        break;
                    }
            }

            return commPortStr;
        }

        /// <summary>
        /// Hooked only after the group list is loaded, so it fires for the user's choices and for
        /// reselections made from ModelView_PropertyChanged.
        /// </summary>
        void cmbResultsGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            _modelView.SelectedResultGroup = ((ResultsGroup)cmbResultsGroup.SelectedItem).id;
        }

        void btnCloseUpToRoot_Click(object sender, EventArgs e)
        {
            // The caption's close button ends the screen through Closing.
            Closing();
        }

        void cmbMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            _modelView.MethodSelectedItem = ((Method)cmbMethod.SelectedItem).Id;
        }

        private void label2_Click(object sender, EventArgs e)
        {
            List<string> ScannedPorts = Context.ExternalCounter.GetListOfCandidatePorts();
            foreach (string scannedPort in ScannedPorts)
            {
                MessageBox.Show(scannedPort);
            }
        }

        /// <summary>
        /// Mirrors model view ids onto the combos. The loops do not break, so the last matching
        /// item wins; setting SelectedItem raises the combo's SelectedIndexChanged only when the
        /// index actually changes, and its handler writes the same id back.
        /// </summary>
        private void ModelView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SpiralModeSelectedItem":
                    {
                        foreach (SpiralMode comboItem in cmbInoculationMode.Items)
                        {
                            if (comboItem.id == (_modelView.SpiralModeSelectedItem))
                            {
                                cmbInoculationMode.SelectedItem = comboItem;
                            }
                        }
                        break;
                    }
                case "SelectedResultGroup":
                    {
                        foreach (ResultsGroup comboItem in cmbResultsGroup.Items)
                        {
                            if (comboItem.id == _modelView.SelectedResultGroup)
                            {
                                cmbResultsGroup.SelectedItem = comboItem;
                            }
                        }
                        break;
                    }
                case "MethodSelectedItem":
                    {
                        foreach (Method comboItem in cmbMethod.Items)
                        {
                            if (comboItem.Id == (_modelView.MethodSelectedItem))
                            {
                                cmbMethod.SelectedItem = comboItem;
                            }
                        }
                        break;
                    }
                // Recomputes CFU/ml for the first count result, which must exist when this fires.
                case "CountResults":
                    {
                        // Spiral mode 0 divides by the model view's inoculated volume: dilution
                        // 100, count 50 and volume 0.1 give 50000.
                        if (Context.MethodContext.CurrentMethod.spiralMode.id == 0)
                        {
                            Context.CountResults[0].CFUml =
                        (Single)
                     (context.MethodContext.CurrentMethod.dilutionFactor * Context.CountResults[0].Count / _modelView.CurrentInoculatedVolume);
                            ;
                        }
                        else
                        {

                            // Solid media
                            var medumVolume = 0.0;
                            // The volume comes from the spiral mode's volume6 and is also stored
                            // as the result's CountVol and as the method's inoculated volume;
                            // volume6 0.05, dilution 10 and count 200 give 40000.
                            medumVolume = medumVolume + (double)Context.MethodContext.CurrentMethod.spiralMode.volume6;

                            Context.CountResults[0].CountVol = (Single?)medumVolume;

                            Context.CountResults[0].CFUml =
                         (Single)(context.MethodContext.CurrentMethod.dilutionFactor * Context.CountResults[0].Count
                             / medumVolume);

                            Context.MethodContext.CurrentMethod.inoculatedVolume = medumVolume;
                        }
                        break;
                    }
            }
        }

        private void cmbInoculationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Pushes the chosen inoculation mode id into the model view.
            _modelView.SpiralModeSelectedItem
                = ((SpiralMode)cmbInoculationMode.SelectedItem).id;
        }

        /// <summary>
        /// Opens the count dialog modally over this control. Volume and dilution are read with
        /// .Value, so both must be set on the method. Returns true only for OK, and only then
        /// copies the dialog's calculated count into the ref argument.
        /// </summary>
        bool RequestToSave(ref double RecalculatedCount)
        {
            bool Accepted = false;
            using (var calculateCountDialog = new SaveExternalCountDialog
                (Context.MethodContext.CurrentMethod.spiralMode,
                    _modelView.CountValue,
                    Context.MethodContext.CurrentMethod.inoculatedVolume.Value,
                    Context.MethodContext.CurrentMethod.dilutionFactor.Value, Context))
            {
                switch (calculateCountDialog.ShowDialog(this))
                {
                    case DialogResult.OK:

                        Accepted = true;
                        RecalculatedCount = calculateCountDialog.CalculatedCount;
                        break;

                    case DialogResult.Cancel:
                        break;
                }
            }

            return Accepted;
        }

        void lblDiscard_Click(object sender, EventArgs e)
        {
            _modelView.BtnDiscard();
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            // Shares the flag with the device path: while it is set, including after an accepted
            // save until ClearBindings clears it, the button does nothing.
            if (Context.ImageCaptureContext.DisableExternalCounter) { return; }

            Context.ImageCaptureContext.DisableExternalCounter = true;

            double RecalculatedCount = 0.0;

            // The dialog position is stored before it opens, as in the device count path.
            _modelView.CtrlLeft = Parent.Left + Context.OwnerForm.Left;
            _modelView.CtrlTop = Parent.Top + Context.OwnerForm.Top + 20;

            if (RequestToSave(ref RecalculatedCount))
            {
                _modelView.BtnSave();
            }
            else
            {
                // Any result other than OK clears the flag so the next Accept or device count can
                // open the dialog again.
                Context.ImageCaptureContext.DisableExternalCounter = false;
            }
        }
    }
}
