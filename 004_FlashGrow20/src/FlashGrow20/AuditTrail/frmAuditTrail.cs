using System;
using System.Windows.Forms;
using FlashGrow20.Data;

namespace FlashGrow20.AuditTrail
{
    /// <summary>
    /// The eight reports of the audit trail (AuditTrail_ModelView), one tab each, between two
    /// dates. Any use of the window keeps the session alive.
    /// </summary>
    public class frmAuditTrail : Form
    {
        readonly AuditTrail_ModelView modelView;
        readonly TabControl reports = new TabControl { Dock = DockStyle.Fill };
        readonly DateTimePicker from = new DateTimePicker(), to = new DateTimePicker();

        public frmAuditTrail(IStorage storage, Action resetSessionTimer)
        {
            modelView = new AuditTrail_ModelView(storage);
            Text = NewAppFG2.Properties.Resources.AuditTrail;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(900, 600);
            from.Value = modelView.DtFrom;
            to.Value = modelView.DtTo;
            FlowLayoutPanel dates = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            dates.Controls.AddRange(new Control[] { new Label { Text = NewAppFG2.Properties.Resources.StartTimestamp, AutoSize = true }, from,
                new Label { Text = NewAppFG2.Properties.Resources.EndTimestamp, AutoSize = true }, to });
            // Each tab is named by its report key, so ShowReports can look the report up by
            // page.Name.
            foreach (string name in modelView.AuditItems.Keys)
                reports.TabPages.Add(new TabPage(name) { Name = name, Controls = { new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false } } });
            // The filling tabs are added before the top bar. WinForms docks the last-added control
            // first, so the date bar takes the top and the tabs fill the rest.
            Controls.Add(reports);
            Controls.Add(dates);
            // Every report starts on the model view's own dates.
            foreach (IAuditTrail item in modelView.AuditItems.Values)
            {
                item.dtFrom = modelView.DtFrom;
                item.dtTo = modelView.DtTo;
            }
            from.ValueChanged += (s, e) => { modelView.DtFrom = from.Value; resetSessionTimer?.Invoke(); };
            to.ValueChanged += (s, e) => { modelView.DtTo = to.Value; resetSessionTimer?.Invoke(); };
            reports.SelectedIndexChanged += (s, e) => resetSessionTimer?.Invoke();
            modelView.ReportsUpdated += (items, e) => ShowReports();
            ShowReports();
        }

        void ShowReports()
        {
            foreach (TabPage page in reports.TabPages)
                ((DataGridView)page.Controls[0]).DataSource = modelView.Report(page.Name);
        }
    }
}
