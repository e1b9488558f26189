/*
 * Runs the environment options screen. The constructor replaces the designer's texts with resource
 * strings. SetBindings and ClearBindings attach and detach the controls to a model view, made on
 * first use, and to Context.ImageCaptureContext. The language combo and the capture-from-file
 * check box write back on each change, the barcode combo swaps the current reader through its own
 * handler, and the device text boxes only show values. Clicks on the image labels open child
 * screens, call the model view or close the screen.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using NewAppFG2.CustomControls.ModelViews;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls 
{
    public partial class ctrlEnvironment 
	{
        public ctrlEnvironment()
		{
            InitializeComponent();

            // Runs after InitializeComponent so these resource strings replace the texts the
            // designer set.
            lblEnvironmentSettings.Text = Properties.Resources.EnvironmentSettings;
            barcodeLabel.Text = Properties.Resources.BarcodeReader;
            SysLabel.Text = Properties.Resources.SystemOptions;
            LanguageLabel.Text = Properties.Resources.Language;
            label2.Text = Properties.Resources.DateTimeFormat;
            lblTitle.Text = Properties.Resources.EnvironmentOptions;
            lblCameraSN.Text = Properties.Resources.CameraSN;
            lblDeviceIP.Text = Properties.Resources.DeviceIP;
            lblDeviceSN.Text = Properties.Resources.DeviceSN;

            chkFromFile.Text = Properties.Resources.CaptureFromFile;
		}

		#region Reload

		/// <summary>
		/// Uses _modelView, so it expects SetBindings to have run first. Handlers are removed with
		/// new delegates; this works because delegates to the same method on the same instance
		/// compare equal.
		/// </summary>
		public override void ClearBindings()
		{
            cmbLanguage.DataBindings.Clear();
            _modelView.PropertyChanged -= new PropertyChangedEventHandler(_modelView_PropertyChanged);

            cmbBarcodeReader.DataBindings.Clear(); 

            chkFromFile.DataBindings.Clear();
            chkFromFile.DataBindings.Clear();

            Context.ImageCaptureContext.PropertyChanged -= new PropertyChangedEventHandler(ImageCaptureContext_PropertyChanged);

            txtCameraSN.DataBindings.Clear();
            txtDeviceIP.DataBindings.Clear();
            txtDeviceSN.DataBindings.Clear();  
		}
		public override void SetBindings()
		{
            // The model view is made on the first call only and kept for later rebinds, so its
            // state outlives a clear and set cycle.
            if (_modelView == null)
            {
                _modelView = new ctrlEnvironment_MV(context);
            }

			SetComboBindings();

            _modelView.PropertyChanged += new PropertyChangedEventHandler(_modelView_PropertyChanged);

            // The list is set once: set again on a return from a child screen, the combo would
            // go back to its first language and the binding below would store it.
            if (cmbLanguage.DataSource == null)
            {
                cmbLanguage.DataSource = Context.AvailableLanguages;
                cmbLanguage.DisplayMember = "Name";
                cmbLanguage.ValueMember = "Id";
            }
            // OnPropertyChanged writes SelectedLanguage as soon as the selection changes, not when
            // the combo loses focus.
            cmbLanguage.DataBindings.Add("SelectedValue", Context.ImageCaptureContext, "SelectedLanguage", true, DataSourceUpdateMode.OnPropertyChanged);

            Context.ImageCaptureContext.PropertyChanged += new PropertyChangedEventHandler(ImageCaptureContext_PropertyChanged);

            // Checked is two-way with FromFile; Visible follows FromFileVisible.
            chkFromFile.DataBindings.Add("Checked", _modelView, "FromFile", true, DataSourceUpdateMode.OnPropertyChanged);
            chkFromFile.DataBindings.Add("Visible", _modelView, "FromFileVisible", true, DataSourceUpdateMode.OnPropertyChanged);

            // If any of these bindings throws, the error is swallowed and the three read-only
            // boxes are shown empty instead.
            try
            {
                txtCameraSN.DataBindings.Add("Text", Context.ImageCaptureContext.ImagingDevice, "CameraSN", true, DataSourceUpdateMode.OnPropertyChanged);
                txtDeviceIP.DataBindings.Add("Text", Context.ImageCaptureContext.ImagingDevice, "IpAddress", true, DataSourceUpdateMode.OnPropertyChanged);
                txtDeviceSN.DataBindings.Add("Text", Context.ImageCaptureContext.ImagingDevice, "DeviceSN", true, DataSourceUpdateMode.OnPropertyChanged);
            }
            catch
            {
                txtCameraSN.Text = "";
                txtDeviceIP.Text = "";
                txtDeviceSN.Text = "";
            }
        }

        void ImageCaptureContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        #endregion

		#region Language settings
        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
	    #endregion

		#region Barcode Reader settings

        private void SetComboBindings()
        {
            cmbBarcodeReader.DataSource = _modelView.ExistingBarcodeReaders;
            cmbBarcodeReader.DisplayMember = "Name";
            cmbBarcodeReader.ValueMember = "Id";

            // Subscribed after DataSource is set; for the selection SelectCurrentBarcode then
            // makes, the handler's Id check matches the current reader and loads nothing.
            cmbBarcodeReader.SelectedIndexChanged += new EventHandler(cmbBarcodeReader_SelectedIndexChanged);
            SelectCurrentBarcode();
        }

        void cmbBarcodeReader_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads only when the chosen Id differs: with current Id 3 and a pick of Id 5, a
            // filler for 5 reads that reader from the method's storage and it becomes
            // CurrentBarcodeReader. The unboxing cast needs SelectedValue to hold an Int64.
            if (Context.ImageCaptureContext.CurrentBarcodeReader.Id != (Int64)cmbBarcodeReader.SelectedValue)
            {
                BarcodeReaderFiller_Storage filler = new BarcodeReaderFiller_Storage(Convert.ToInt32(cmbBarcodeReader.SelectedValue));
                Context.ImageCaptureContext.CurrentBarcodeReader = filler.fillBarcodeReader(Context.MethodContext.Storage);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void SelectCurrentBarcode()
        {
            try
            {
                // In a DropDownList combo, setting Text selects the item whose display text
                // matches the current reader's name; any exception, such as from a missing current
                // reader, is ignored and the selection stays as it was.
                cmbBarcodeReader.Text = (String)_modelView.Context.ImageCaptureContext.CurrentBarcodeReader.Name;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        void _modelView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Rebuilds the barcode list from the model view when it reports
                // ExistingImagingDevices; other property names are ignored.
                case "ExistingImagingDevices":
                    {
                        SetComboBindings();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        #region Mouse Events

        private void label1_Click(object sender, EventArgs e)
        {
            // The model view's close action runs before the screen itself closes.
            _modelView.CloseAction();
            Closing();
        }

        private void btnSystem_Click(object sender, EventArgs e)
        {
            // Each click creates a new child screen and hands it to OpeningSon.
            OpeningSon(new ctrlEnvironment_System());
        }

        private void btnImagingDevice_Click(object sender, EventArgs e)
        {
            OpeningSon(new ctrlEnvironment_Imaging());
        }

        private void btnBarcodeReader_Click(object sender, EventArgs e)
        {
            OpeningSon(new ctrlBarcodeReader());
        }

        private void btnDateTimeFormat_Click(object sender, EventArgs e)
        {
            _modelView.ButtonDateTimeFormat();
        }

        #endregion

        #region Disposal code
        /// <summary> 
        /// Nettoyage de toutes les ressources utilisées.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
			// Only an explicit dispose releases the components container; the base class then does
			// its own cleanup in either case.
			if ( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
        }
		#endregion

    }
}
