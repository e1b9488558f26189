using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using FlashGrow20.Data;

namespace FlashGrow20
{
    /// <summary>
    /// Writes a worksheet: its new versions to the settings store, its plates to an xlsx, xml or
    /// csv file that WorksheetReader reads back.
    /// </summary>
    public static class WorksheetWriter
    {
        /// <summary>
        /// Writes the added and changed rows of ExtendedWorksheet to the Worksheets table.
        /// </summary>
        public static void writeToIStorage(DataSet worksheet, IStorage storage)
        {
            if (!worksheet.Tables.Contains("ExtendedWorksheet"))
                return;
            DataTable rows = worksheet.Tables["ExtendedWorksheet"].Copy();
            rows.TableName = "Worksheets";
            storage.setTable(rows);
            worksheet.Tables["ExtendedWorksheet"].AcceptChanges();
        }

        public static void writeToXLSX(DataSet worksheet, string path)
        {
            using (XLWorkbook book = new XLWorkbook())
            {
                book.Worksheets.Add(worksheet.Tables["worksheet"].Copy(), "worksheet");
                book.SaveAs(path);
            }
        }

        public static void writeToFileXML(DataSet worksheet, string path)
        {
            DataSet plates = new DataSet(worksheet.DataSetName);
            plates.Tables.Add(worksheet.Tables["worksheet"].Copy());
            plates.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        public static void writeToFileCSV(DataSet worksheet, string path)
        {
            DataTable table = worksheet.Tables["worksheet"];
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName))));
                foreach (DataRow row in table.Rows)
                    writer.WriteLine(string.Join(",", row.ItemArray.Select(v => Quote(v?.ToString() ?? string.Empty))));
            }
        }

        static string Quote(string value)
        {
            return value.IndexOfAny(new[] { ',', '"' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
