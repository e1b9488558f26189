using System;
using System.Windows.Forms;
using FlashGrow20.Data;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls
{
    /// <summary>
    /// The barcode reader screen of the environment: a reader's serial settings, read from its
    /// BarcodeReader row and saved as a new version, which becomes the environment's reader.
    /// </summary>
    public class ctrlBarcodeReader : ctrlBase
    {
        readonly ComboBox readerName = new ComboBox { Dock = DockStyle.Fill };
        readonly TextBox description = new TextBox { Dock = DockStyle.Fill };
        readonly ComboBox portName = new ComboBox { Dock = DockStyle.Fill };
        /// <summary>
        /// The up-down's Minimum stays at its default of 0, so any rate from 0 to 921600 can be
        /// entered. 9600 is what shows until a reader is shown.
        /// </summary>
        readonly NumericUpDown baudRate = new NumericUpDown { Maximum = 921600, Value = 9600, Dock = DockStyle.Fill };
        /// <summary>
        /// DropDownList over the Parity enum values means only a defined parity can be chosen. Save
        /// can therefore unbox SelectedItem as Parity.
        /// </summary>
        readonly ComboBox parity = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DataSource = Enum.GetValues(typeof(System.IO.Ports.Parity)), Dock = DockStyle.Fill };
        readonly NumericUpDown dataBits = new NumericUpDown { Minimum = 5, Maximum = 8, Value = 8, Dock = DockStyle.Fill };
        readonly NumericUpDown stopBits = new NumericUpDown { Minimum = 1, Maximum = 2, Value = 1, Dock = DockStyle.Fill };

        public ctrlBarcodeReader()
        {
            BackColor = System.Drawing.Color.White;
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            layout.Controls.Add(new Label { Text = Resources.BarcodeReader, Font = new System.Drawing.Font(Font.FontFamily, 12, System.Drawing.FontStyle.Bold), AutoSize = true });
            layout.Controls.Add(new Label());
            Row(layout, "Name", readerName);
            Row(layout, "Description", description);
            Row(layout, "Port", portName);
            Row(layout, "Baud rate", baudRate);
            Row(layout, "Parity", parity);
            Row(layout, "Data bits", dataBits);
            Row(layout, "Stop bits", stopBits);
            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.AddRange(new Control[] { Button("Save", Save), Button("Close", Closing) });
            layout.Controls.Add(buttons);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            // Ports are listed once, when the screen is built. The combo keeps the default
            // DropDown style, so a port that is not listed can still be typed.
            portName.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            // SelectionChangeCommitted fires only on a user's choice. Setting DataSource or Text
            // in SetBindings and Show does not call Show again through this handler.
            readerName.SelectionChangeCommitted += (s, e) => Show((BarcodeReader)readerName.SelectedItem);
        }

        void Show(BarcodeReader reader)
        {
            if (reader == null)
                return;
            readerName.Text = reader.Name;
            description.Text = reader.Description;
            portName.Text = reader.PortName;
            baudRate.Value = reader.BaudRate;
            parity.SelectedItem = (System.IO.Ports.Parity)reader.Parity;
            // Clamped to the up-down's minimum, so a stored 0 shows as 5 data bits instead of
            // lying below the allowed range.
            dataBits.Value = Math.Max(dataBits.Minimum, reader.DataBits);
            // For the same reason, a stored 0 stop bits shows as 1.
            stopBits.Value = Math.Max(stopBits.Minimum, reader.StopBits);
        }

        /// <summary>
        /// Saves the settings as the named reader's new version and makes it the environment's
        /// reader (its port is opened).
        /// </summary>
        void Save()
        {
            // A blank or whitespace-only name saves nothing, and no message is shown.
            if (string.IsNullOrWhiteSpace(readerName.Text))
                return;
            Context.reInitSessionTimer();
            Context.ImageCaptureContext.CurrentBarcodeReader = new BarcodeReader
            {
                Name = readerName.Text.Trim(), Description = description.Text, PortName = portName.Text, BaudRate = (int)baudRate.Value,
                Parity = (int)(System.IO.Ports.Parity)parity.SelectedItem, DataBits = (int)dataBits.Value, StopBits = (int)stopBits.Value
            };
            Context.ImageCaptureContext.SaveBarcodeReaderToStorage();
            // Rebinding reloads the reader list, so the version just saved can be picked. The
            // current reader is then shown again.
            SetBindings();
        }

        public override void SetBindings()
        {
            readerName.DisplayMember = "Name";
            readerName.DataSource = Context.ImageCaptureContext.ExistingBarcodeReaders;
            Show(Context.ImageCaptureContext.CurrentBarcodeReader);
        }
    }
}
