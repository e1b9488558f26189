using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    /// <summary>
    /// The results grid, shown in the image panel's place while the results screen is open: the
    /// rows of the selected view, a filter on a column by right-clicking its header, and a menu
    /// on the selected runs.
    /// </summary>
    public partial class ctrlViewResults
    {
        readonly DataGridView resultsGrid = new DataGridView
        {
            Name = "resultsGrid", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersVisible = false,
        };
        DataGridViewHitTestType rightClickOn;

        void ShowResultsGrid()
        {
            // Built once, because the grid outlives each showing; hooking the menu and handlers
            // again would run them twice.
            if (resultsGrid.ContextMenuStrip == null)
            {
                ContextMenuStrip menu = new ContextMenuStrip();
                menu.Items.Add(Properties.Resources.GetImageAndProcess, null, mnuReprocessImage_Click);
                menu.Items.Add(Properties.Resources.Export, null, mnuExport_Click);
                menu.Items.Add("Print", null, mnuPrint_Click);
                // A right-click on a column header opens the column's filter, not this menu.
                resultsGrid.MouseDown += (s, e) => { if (e.Button == MouseButtons.Right) rightClickOn = resultsGrid.HitTest(e.X, e.Y).Type; };
                menu.Opening += (s, e) =>
                {
                    // Reset after each opening, so a later opening from the keyboard is not
                    // cancelled by an old header click.
                    e.Cancel = rightClickOn == DataGridViewHitTestType.ColumnHeader;
                    rightClickOn = DataGridViewHitTestType.None;
                };
                resultsGrid.ContextMenuStrip = menu;
                resultsGrid.ColumnHeaderMouseClick += resultsGrid_ColumnHeaderMouseClick;
            }
            // Placed in the image panel's parent and raised over it; with no parent the grid is
            // not shown.
            Context.ImageManager.Panel.Parent?.Controls.Add(resultsGrid);
            resultsGrid.BringToFront();
            // Subscribed on every showing and unsubscribed by HideResultsGrid, so the two calls
            // must stay paired.
            _modelView.PropertyChanged += modelView_ResultsChanged;
            ShowResults();
        }

        void HideResultsGrid()
        {
            // This may run before the model view exists.
            if (_modelView != null)
                _modelView.PropertyChanged -= modelView_ResultsChanged;
            resultsGrid.Parent?.Controls.Remove(resultsGrid);
        }

        void modelView_ResultsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_modelView.Results))
                ShowResults();
        }

        void ShowResults()
        {
            // Setting DataSource regenerates the columns, so visibility, header and format are
            // applied again each time.
            resultsGrid.DataSource = _modelView.Results;
            foreach (DataGridViewColumn column in resultsGrid.Columns)
            {
                // Hidden columns stay in the data, which is how SelectedRunIds can still read the
                // Id.
                column.Visible = !_modelView.HiddenColumns.Contains(column.DataPropertyName);
                column.HeaderText = _modelView.Results.Table.Columns[column.DataPropertyName].Caption;
                if (_modelView.ColumnFormats.TryGetValue(column.DataPropertyName, out string format))
                    column.DefaultCellStyle.Format = format;
            }
        }

        void resultsGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                _modelView.FilterColumn(resultsGrid.Columns[e.ColumnIndex].DataPropertyName, this);
        }

        IEnumerable<long> SelectedRunIds
        {
            // Evaluated again on each use, so Any and First each read the current selection.
            get { return resultsGrid.SelectedRows.Cast<DataGridViewRow>().Select(r => Convert.ToInt64(((DataRowView)r.DataBoundItem)["Id"])); }
        }

        /// <summary>
        /// Opens the count screen over this one and counts the stored image of the selected run
        /// again.
        /// </summary>
        void mnuReprocessImage_Click(object sender, EventArgs e)
        {
            if (!SelectedRunIds.Any() || !Allowed("mnu_ReprocessImage"))
                return;
            // Only one run is reprocessed: the first in SelectedRows.
            long id = SelectedRunIds.First();
            OpeningSon(new ctrlColonyCount());
            Context.ReprocessImage(id);
        }

        /// <summary>
        /// Shows the report of the selected run (Reports/CountReport.xml beside the program) in
        /// a print preview.
        /// </summary>
        void mnuPrint_Click(object sender, EventArgs e)
        {
            if (!SelectedRunIds.Any())
                return;
            var form = _modelView.ReportForm(SelectedRunIds.First(), System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "CountReport.xml"));
            using (var document = new System.Drawing.Printing.PrintDocument())
            using (var preview = new PrintPreviewDialog { Document = document })
            {
                // Only the exact text landscape turns the page; anything else prints portrait.
                document.DefaultPageSettings.Landscape = form.Orientation == "landscape";
                // HasMorePages is left false, so the report is a single page.
                document.PrintPage += (s, page) => form.Draw(page.Graphics);
                preview.ShowDialog(this);
            }
        }

        void mnuExport_Click(object sender, EventArgs e)
        {
            // An empty selection passes an empty sequence; the toast shows whatever count comes
            // back.
            int exported = _modelView.ExportRuns(SelectedRunIds);
            Context.Toast(Properties.Resources.Export + ": " + exported);
        }
    }
}
