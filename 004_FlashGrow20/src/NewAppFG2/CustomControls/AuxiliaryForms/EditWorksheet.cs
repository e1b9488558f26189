using System.Drawing;
using System.Windows.Forms;
using FlashGrow20;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.AuxiliaryForms
{
    /// <summary>
    /// Creates a worksheet (no name given: the name is asked first) or edits a stored one: plates
    /// are added with a method and, if chosen, the method's input values, or deleted; Save writes
    /// the new versions to the store.
    /// </summary>
    public class EditWorksheet : Form
    {
        readonly WorksheetContext worksheet;
        readonly TextBox txtPlateId = new TextBox { Width = 160 };
        readonly ComboBox cmbMethod = new ComboBox { Width = 200, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", ValueMember = "Name" };
        readonly CheckBox chkInputValues = new CheckBox { Text = Properties.Resources.RunInputValues, AutoSize = true };
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };

        public EditWorksheet(IStorage storage, string worksheetName, ProcessContext context)
        {
            // The form works on the context's shared WorksheetContext, so what it leaves is what
            // the other screens see afterwards.
            worksheet = context.WorksheetContext;
            worksheet.Storage = storage;
            worksheet.UserId = context.UserID;
            // Cleared on both paths, so no plates of a previously loaded worksheet remain.
            worksheet.Clear();
            if (worksheetName == null)
            {
                using (GetStringDialog dialog = new GetStringDialog(Properties.Resources.Create + " " + Properties.Resources.Worksheet, Properties.Resources.Worksheet + ":"))
                    worksheetName = dialog.ShowDialog() == DialogResult.OK ? dialog.comboBox.Text.Trim() : string.Empty;
                // A name already stored is refused with a message and replaced by an empty name.
                if (worksheetName.Length > 0 && worksheet.thisWorksheetNameExistsInStorage(worksheetName))
                {
                    MessageBox.Show(Properties.Resources.WorksheetNameAlreadyExists, Application.ProductName);
                    worksheetName = string.Empty;
                }
                worksheet.WorksheetName = worksheetName;
            }
            else
            {
                worksheet.getWorksheetFromStorage(worksheetName);
                // The plates are deleted from the table that the worksheet screens show; closed
                // without OK, the worksheet is read again as stored.
                FormClosed += (s, e) => { if (DialogResult != DialogResult.OK) worksheet.getWorksheetFromStorage(worksheetName); };
            }

            Text = Properties.Resources.Worksheet + " " + worksheet.WorksheetName;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(760, 480);
            // Methods are listed and selected by Name, so SelectedValue is the method's name.
            cmbMethod.DataSource = worksheet.ExistingMethods;
            // Bound to the table itself, so AddRecord and DeleteRecord show in the grid without a
            // refresh.
            grid.DataSource = worksheet.Worksheet.Tables["worksheet"];
            Button add = new Button { Text = "+", Width = 40 }, delete = new Button { Text = Properties.Resources.Delete }, save = new Button { Text = Properties.Resources.OK };
            add.Click += (s, e) => AddPlate();
            // The grid must have a Plate_Id column. A DBNull id is passed as an empty string.
            delete.Click += (s, e) => { if (grid.CurrentRow != null) worksheet.DeleteRecord(grid.CurrentRow.Cells["Plate_Id"].Value.ToString()); };
            // Setting OK closes the form and keeps the FormClosed handler from reading the
            // worksheet again.
            save.Click += (s, e) => { worksheet.saveWorksheetToStorage(); DialogResult = DialogResult.OK; };
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            bar.Controls.AddRange(new Control[] { txtPlateId, cmbMethod, chkInputValues, add, delete, save });
            Controls.Add(grid);
            Controls.Add(bar);
        }

        void AddPlate()
        {
            // Nothing is added without both a plate id and a method.
            if (string.IsNullOrWhiteSpace(txtPlateId.Text) || cmbMethod.SelectedValue == null)
                return;
            // PlateId, Method and AddInputValues must be set before AddRecord, which reads them.
            worksheet.PlateId = txtPlateId.Text.Trim();
            worksheet.Method = cmbMethod.SelectedValue.ToString();
            worksheet.AddInputValues = chkInputValues.Checked;
            worksheet.AddRecord();
            txtPlateId.Text = FileTools.SufixIncrement(txtPlateId.Text);
        }
    }
}
