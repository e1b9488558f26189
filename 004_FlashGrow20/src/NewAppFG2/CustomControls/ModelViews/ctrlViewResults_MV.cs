using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NewAppFG2.Data;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The results screen: the views of the count results (the built-in one and the custom ones),
    /// the stored runs read through the selected view, their column filters, and what is done
    /// with the selected runs.
    /// </summary>
    public class ctrlViewResults_MV : ModelView
    {
        public ctrlViewResults_MV(ProcessContext context)
        {
            Context = context;
            RefreshExistingViews();
        }

        DataTable existingViews;
        /// <summary>
        /// The views that read the count results: view 0 and the custom views made from it.
        /// </summary>
        public DataTable ExistingViews { get { return existingViews; } set { existingViews = value; NotifyPropertyChanged(nameof(ExistingViews)); } }

        long selectedView;
        public long SelectedView
        {
            get { return selectedView; }
            set
            {
                if (selectedView == value)
                    return;
                selectedView = value;
                NotifyPropertyChanged(nameof(SelectedView));
                RefreshViewResults();
            }
        }

        /// <summary>
        /// The rows of the selected view, through the column filters.
        /// </summary>
        public DataView Results { get; private set; }

        /// <summary>
        /// Format (e.g. "F3", "E2") and visibility of each column of the selected view.
        /// </summary>
        public Dictionary<string, string> ColumnFormats { get; } = new Dictionary<string, string>();
        public List<string> HiddenColumns { get; } = new List<string>();

        readonly Dictionary<string, string> filters = new Dictionary<string, string>();

        public void RefreshExistingViews()
        {
            Context.viewsData.read();
            DataTable views = Context.viewsData.ds.Tables["Views"];
            string source = views.Select("Id = 0").Select(r => r["DataSource"].ToString()).FirstOrDefault();
            DataTable list = views.Clone();
            foreach (DataRow row in views.Select("", "Id"))
                if (row["DataSource"].ToString() == source)
                    list.ImportRow(row);
            ExistingViews = list;
            if (list.Select("Id = " + selectedView).Length == 0)
                selectedView = 0;
        }

        /// <summary>
        /// Reads the stored runs again through the selected view; the filters of its columns stay.
        /// </summary>
        public void RefreshViewResults()
        {
            var view = new Dictionary<string, string> { { "@View", SelectedView.ToString() } };
            ColumnFormats.Clear();
            HiddenColumns.Clear();
            foreach (DataRow column in Context.viewsData.storage.getDataTable("SELECT FieldOnSource, Format, Visible FROM Columns WHERE View=@View;", view).Rows)
            {
                ColumnFormats[column["FieldOnSource"].ToString()] = column["Format"].ToString();
                if (!column["Visible"].ToString().Equals("YES", StringComparison.OrdinalIgnoreCase))
                    HiddenColumns.Add(column["FieldOnSource"].ToString());
            }
            DataTable table = ViewAdapter.getData((int)SelectedView, Context.viewsData.storage, Context.MethodContext.Storage, Context);
            foreach (string column in filters.Keys.ToList())
                if (!table.Columns.Contains(column))
                    filters.Remove(column);
            Results = new DataView(table) { RowFilter = RowFilter };
            Context.ResultViews = table;
            NotifyPropertyChanged(nameof(Results));
        }

        string RowFilter { get { return string.Join(" AND ", filters.Values.Where(f => f != "").Select(f => "(" + f + ")")); } }

        /// <summary>
        /// Asks for the filter of one column (StringColumnFilterDialog) and applies it with the
        /// filters of the other columns. A filter that the table refuses (a text on a number
        /// column, Like on a number) is reported, and the previous filter stays.
        /// </summary>
        public bool FilterColumn(string column, IWin32Window owner)
        {
            DataColumn dataColumn = Results.Table.Columns[column];
            filters.TryGetValue(column, out string current);
            string format = ColumnFormats.TryGetValue(column, out string f) ? f : "G";
            using (var dialog = new StringColumnFilterDialog(Results.Table, column, dataColumn.DataType, current ?? string.Empty, format, System.Globalization.CultureInfo.CurrentCulture))
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return false;
                filters[column] = dialog.ColumnFilter;
            }
            try
            {
                Results.RowFilter = RowFilter;
            }
            catch (InvalidExpressionException refused)
            {
                filters[column] = current ?? string.Empty;
                Results.RowFilter = RowFilter;
                MessageBox.Show(owner, refused.Message, Properties.Resources.ColumnFilter, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            NotifyPropertyChanged(nameof(Results));
            return true;
        }

        /// <summary>
        /// Writes one XML file per selected run (with its images when the system asks for them)
        /// into the system's export folder, or a folder the user picks when that one is missing.
        /// </summary>
        public int ExportRuns(IEnumerable<long> runIds)
        {
            SystemContext system = Context.ImageCaptureContext.SystemContext;
            string folder = system.ExportResultsFolder;
            if (!System.IO.Directory.Exists(folder))
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return 0;
                    folder = dialog.SelectedPath;
                }
            var exporter = new ResultExporter(folder, system.IncludeImages, Context);
            int count = 0;
            foreach (long id in runIds.Distinct())
            {
                exporter.ExportResult((int)id);
                count++;
            }
            return count;
        }

        /// <summary>
        /// The report of a stored run laid out on a template (FormReader): the run's values of
        /// view 0 fill its tables and properties and replace their "{Column}" keys in texts, and
        /// "{CapturedImage}" is the run's captured image, written to a temporary file.
        /// </summary>
        public FlashGrow20.PrintingForms.Formulario ReportForm(long runId, string template)
        {
            DataTable table = ViewAdapter.getData(0, Context.viewsData.storage, Context.MethodContext.Storage, Context);
            foreach (DataRow other in table.Select("Id <> " + runId))
                table.Rows.Remove(other);
            var replacements = new Dictionary<string, string>();
            if (table.Rows.Count > 0)
                foreach (DataColumn column in table.Columns)
                    replacements["{" + column.ColumnName + "}"] = table.Rows[0][column].ToString();
            string image = Context.SettingsData.storage.getString("SELECT CapturedImage FROM ColonyCountRun WHERE Id=@Id;", new Dictionary<string, string> { { "@Id", runId.ToString() } });
            using (System.Drawing.Bitmap bitmap = string.IsNullOrEmpty(image) ? null : Context.ImageHandler.ReadImage(image))
            {
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "report-" + runId + ".png");
                bitmap?.Save(path);
                replacements["{CapturedImage}"] = path;
            }
            return FlashGrow20.PrintingForms.FormReader.getForm(template, table, replacements);
        }

        public void ButtonClose()
        {
            Context.State = ProcessContext.ProcessState.Other;
        }
    }
}
