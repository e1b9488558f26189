using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.AuxiliaryForms
{
    /// <summary>
    /// Lists the worksheets of the settings store; OK returns the chosen name.
    /// </summary>
    public class SelectWorksheet : Form
    {
        private readonly ListBox worksheetList = new ListBox { Dock = DockStyle.Fill };

        public string SelectedWorksheet
        {
            // Null when nothing is selected or no worksheet is listed.
            get { return worksheetList.SelectedItem as string; }
            set { worksheetList.SelectedItem = value; }
        }

        public SelectWorksheet(IStorage storage)
        {
            Text = Properties.Resources.ReadWorksheet;
            StartPosition = FormStartPosition.CenterParent;
            // DISTINCT lists each name once even when several rows share it. Worksheets with a
            // DiscardedTime, as set by ButtonDeleteWorksheet, are left out.
            worksheetList.DataSource = storage.getDataTable("SELECT DISTINCT Name FROM Worksheets WHERE DiscardedTime IS NULL ORDER BY Name;")
                .AsEnumerable().Select(r => r.Field<string>("Name")).ToList();
            Button ok = new Button { Text = Properties.Resources.OK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = Properties.Resources.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // The list is added before the bottom-docked buttons so that it fills the space they
            // leave.
            Controls.Add(worksheetList);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
