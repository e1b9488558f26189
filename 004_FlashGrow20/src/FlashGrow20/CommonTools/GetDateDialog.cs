using System;
using System.Windows.Forms;

namespace CommonTools
{
    /// <summary>
    /// Asks for the date before which results are archived, and whether only their images go.
    /// </summary>
    public class GetDateDialog : Form
    {
        readonly DateTimePicker picker = new DateTimePicker { Location = new System.Drawing.Point(12, 12), Width = 220 };
        readonly CheckBox onlyImages = new CheckBox { Text = "Only images", Location = new System.Drawing.Point(12, 44), AutoSize = true };

        /// <summary>
        /// The time of day is dropped, so a date picked at any hour gives midnight of that day.
        /// </summary>
        public DateTime Date { get { return picker.Value.Date; } set { picker.Value = value; } }
        public bool OnlyImages { get { return onlyImages.Checked; } set { onlyImages.Checked = value; } }

        public GetDateDialog()
        {
            Text = NewAppFG2.Properties.Resources.Purge;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 110);
            Button ok = new Button { Text = NewAppFG2.Properties.Resources.OK, DialogResult = DialogResult.OK, Location = new System.Drawing.Point(150, 76) };
            Button cancel = new Button { Text = NewAppFG2.Properties.Resources.Cancel, DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(232, 76) };
            Controls.AddRange(new Control[] { picker, onlyImages, ok, cancel });
            // Enter and Escape close the dialog as OK and Cancel, through the buttons'
            // DialogResult.
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
