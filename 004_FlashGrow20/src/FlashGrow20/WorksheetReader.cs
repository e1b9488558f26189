using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using FlashGrow20.Data;
using NewAppFG2;

namespace FlashGrow20
{
    /// <summary>
    /// Reads a worksheet (the plates to count with their input values) from the settings store or
    /// from a file (xlsx, xml or csv) into a DataSet with its "worksheet" table.
    /// </summary>
    public static class WorksheetReader
    {
        /// <summary>
        /// The active plates of the worksheet, and its ExtendedWorksheet table with every version.
        /// </summary>
        public static DataSet readStorage(IStorage storage, string name)
        {
            DataSet ds = new DataSet("worksheet");
            DataTable worksheet = WorksheetContext.getTableWorksheet();
            DataTable extended = WorksheetContext.getTableExtendedWorksheet();
            ds.Tables.Add(worksheet);
            ds.Tables.Add(extended);
            DataTable rows = storage.getDataTable("SELECT * FROM Worksheets WHERE Name=@Name ORDER BY UTCCreatedTime;",
                new Dictionary<string, string> { { "@Name", name ?? string.Empty } });
            foreach (DataRow row in rows.Rows)
            {
                DataRow ext = NewAppFG2.Data.ViewAdapter.FillLoadRow(extended.NewRow(), row);
                extended.Rows.Add(ext);
                if (row["DiscardedTime"] == DBNull.Value)
                    worksheet.LoadDataRow(worksheet.Columns.Cast<DataColumn>().Select(c => ext[c.ColumnName]).ToArray(), LoadOption.Upsert);
            }
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Reads the "worksheet" table of a file written by WorksheetWriter; null when the file
        /// holds no such table.
        /// </summary>
        public static DataSet readFile(string path)
        {
            DataSet ds = new DataSet("worksheet");
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".xml":
                    ds.ReadXml(path);
                    return ds.Tables.Contains("worksheet") ? ds : null;
                case ".csv":
                    ds.Tables.Add(FromRows(File.ReadAllLines(path).Where(l => l.Trim().Length > 0).Select(SplitCsv).ToList()));
                    return ds;
                case ".xls":
                case ".xlsx":
                    using (XLWorkbook book = new XLWorkbook(path))
                    {
                        IXLRange range = book.Worksheet(1).RangeUsed();
                        if (range == null)
                            return null;
                        ds.Tables.Add(FromRows(range.Rows().Select(r => r.Cells().Select(c => c.GetFormattedString()).ToArray()).ToList()));
                    }
                    return ds;
                default:
                    throw new NotSupportedException(Path.GetExtension(path));
            }
        }

        /// <summary>
        /// A "worksheet" table from rows whose first row holds the column names.
        /// </summary>
        static DataTable FromRows(List<string[]> rows)
        {
            DataTable table = WorksheetContext.getTableWorksheet();
            if (rows.Count == 0)
                return table;
            string[] header = rows[0];
            foreach (string[] cells in rows.Skip(1))
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < header.Length && i < cells.Length; i++)
                    if (table.Columns.Contains(header[i]) && cells[i].Length > 0)
                        row[header[i]] = cells[i];
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Splits a line of the CSV that WorksheetWriter writes: fields separated by commas, quoted
        /// with double quotes when they hold a comma or a quote.
        /// </summary>
        static string[] SplitCsv(string line)
        {
            List<string> fields = new List<string>();
            var field = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { fields.Add(field.ToString()); field.Clear(); }
                else field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}
