using System.Windows.Forms;

namespace FlashGrow20
{
    /// <summary>
    /// Asks for one text, typed or picked from the combo box's list.
    /// </summary>
    public class GetStringDialog : Form
    {
        /// <summary>
        /// Public so the caller can fill its list before showing the dialog and read its Text after
        /// OK.
        /// </summary>
        public ComboBox comboBox = new ComboBox();

        public GetStringDialog(string title, string label)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(320, 100);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(150, 64) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(232, 64) };
            comboBox.SetBounds(12, 30, 296, 24);
            Controls.AddRange(new Control[] { new Label { Text = label, Location = new System.Drawing.Point(12, 8), AutoSize = true }, comboBox, ok, cancel });
            // Enter accepts and Escape cancels, closing the dialog with the buttons' DialogResult.
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
