using System;
using System.Windows.Forms;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls
{
    /// <summary>
    /// The imaging device screen of the environment: the device in use, a new device registered
    /// and its camera detected, and the capture settings of the current method.
    /// </summary>
    public class ctrlEnvironment_Imaging : ctrlBase
    {
        /// <summary>
        /// Created on the first SetBindings and kept, so its values survive the screen being closed
        /// and opened again.
        /// </summary>
        ctrlImageCaptureSettings_MV _modelView;
        readonly ComboBox device = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        readonly CheckBox automaticExposure = new CheckBox { Text = "Auto", AutoSize = true };
        readonly TextBox exposureTime = new TextBox { Dock = DockStyle.Fill };
        readonly TextBox plateDiameter = new TextBox { Dock = DockStyle.Fill };
        readonly TextBox imageDiameter = new TextBox { Dock = DockStyle.Fill };
        readonly TextBox offsetX = new TextBox { Dock = DockStyle.Fill };
        readonly TextBox offsetY = new TextBox { Dock = DockStyle.Fill };
        readonly ComboBox lightingMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        readonly ComboBox imageResolution = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };

        public ctrlEnvironment_Imaging()
        {
            BackColor = System.Drawing.Color.White;
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            Label title = new Label { Text = Resources.ImagingDevice, Font = new System.Drawing.Font(Font.FontFamily, 12, System.Drawing.FontStyle.Bold), AutoSize = true };
            layout.Controls.Add(title);
            // The screen closes only when the model view's CloseAction returns true.
            layout.Controls.Add(Button("Close", () => { if (_modelView.CloseAction()) Closing(); }));
            Row(layout, Resources.ImagingDevice, device);
            FlowLayoutPanel deviceButtons = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
            deviceButtons.Controls.Add(Button(Resources.Create, () => Run(() => Context.ImageCaptureContext.RegisterDeviceDialog())));
            deviceButtons.Controls.Add(Button("Detect", () => Run(Context.ImageCaptureContext.RegisterDevice)));
            Row(layout, null, deviceButtons);
            FlowLayoutPanel exposure = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
            exposure.Controls.Add(automaticExposure);
            exposure.Controls.Add(Button("Auto exposure", () => _modelView.ButtonSetAutoExposure()));
            Row(layout, "Exposure time", exposureTime);
            Row(layout, null, exposure);
            Row(layout, "Plate diameter (mm)", plateDiameter);
            Row(layout, "Image diameter (mm)", imageDiameter);
            Row(layout, "Offset X (mm)", offsetX);
            Row(layout, "Offset Y (mm)", offsetY);
            Row(layout, "Lighting", lightingMode);
            Row(layout, "Resolution", imageResolution);
            layout.Controls.Add(new Label());   // the last row takes the rest of the height
            Controls.Add(layout);
            // SelectionChangeCommitted fires only for the user's own choice, so ShowDevices
            // setting SelectedItem does not write back to the context.
            device.SelectionChangeCommitted += (s, e) => Context.ImageCaptureContext.ImagingDevice = (ImagingDevice)device.SelectedItem;
        }

        /// <summary>
        /// Runs a device action, says why it failed, and shows the device list again.
        /// </summary>
        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, Resources.ImagingDevice, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The list is reloaded after success and failure alike, so it shows what the store
            // holds now.
            ShowDevices();
        }

        void ShowDevices()
        {
            // Clearing first makes the combo box rebind even when the same list instance is
            // assigned again.
            device.DataSource = null;
            device.DataSource = Context.ImageCaptureContext.ExistingImagingDevices;
            // Matched by Id, not by reference. With no current device, or one missing from the
            // list, Find returns null and nothing is selected.
            device.SelectedItem = Context.ImageCaptureContext.ExistingImagingDevices.Find(d => d.Id == Context.ImageCaptureContext.ImagingDevice?.Id);
        }

        public override void SetBindings()
        {
            if (_modelView == null)
                _modelView = new ctrlImageCaptureSettings_MV(Context);
            Context.State = ProcessContext.ProcessState.ImageCaptureSettings;
            ShowDevices();
            // Every SetBindings adds the bindings anew, so each call must be paired with
            // ClearBindings, or WinForms refuses a second binding of the same property. The check
            // box and combo boxes write back at once; the text boxes write back when they are
            // validated on leaving them.
            automaticExposure.DataBindings.Add("Checked", _modelView, "AutomaticExposureTime", true, DataSourceUpdateMode.OnPropertyChanged);
            exposureTime.DataBindings.Add("Text", _modelView, "ExposureTime", true, DataSourceUpdateMode.OnValidation);
            plateDiameter.DataBindings.Add("Text", _modelView, "PlateDiameter", true, DataSourceUpdateMode.OnValidation);
            imageDiameter.DataBindings.Add("Text", _modelView, "ImageDiameter", true, DataSourceUpdateMode.OnValidation);
            offsetX.DataBindings.Add("Text", _modelView, "OffsetX", true, DataSourceUpdateMode.OnValidation);
            offsetY.DataBindings.Add("Text", _modelView, "OffsetY", true, DataSourceUpdateMode.OnValidation);
            // With ValueMember set to id, SelectedValue hands the item's id to
            // SelectedLightingMode, not the item itself.
            lightingMode.DisplayMember = "name";
            lightingMode.ValueMember = "id";
            lightingMode.DataSource = _modelView.ExistingLightingMode;
            lightingMode.DataBindings.Add("SelectedValue", _modelView, "SelectedLightingMode", true, DataSourceUpdateMode.OnPropertyChanged);
            imageResolution.DisplayMember = "name";
            imageResolution.ValueMember = "id";
            imageResolution.DataSource = _modelView.ExistingImagingResolution;
            imageResolution.DataBindings.Add("SelectedValue", _modelView, "SelectedImageResolution", true, DataSourceUpdateMode.OnPropertyChanged);
        }

        public override void ClearBindings()
        {
            foreach (Control control in new Control[] { automaticExposure, exposureTime, plateDiameter, imageDiameter, offsetX, offsetY, lightingMode, imageResolution })
                control.DataBindings.Clear();
            // Context may be null here; the state goes back to Other only when there is one.
            if (Context != null)
                Context.State = ProcessContext.ProcessState.Other;
        }
    }
}
