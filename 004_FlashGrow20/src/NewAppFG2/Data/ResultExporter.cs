/*
 * Exports one colony count run as an indented XML file named after the run id inside a chosen
 * folder, optionally with its images embedded. ExportResult takes columns from the views storage,
 * rows from the settings storage and image paths from the run record, writes the rows to XML, and
 * then appends PNG images as base64 elements. A failed or skipped export is reported through a
 * toast. Every call ends by writing a success flag for the run to the ExportedCountRun table.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;

namespace NewAppFG2.Data
{
    public class ResultExporter
    {
        public string PathWhereExport { get; set; }
        public bool IncludeImages { get; set; }
        private ProcessContext Context { get; set; }

        public ResultExporter(string pathWhereExport, bool includeImages, ProcessContext context)
        {
            PathWhereExport = pathWhereExport;
            IncludeImages = includeImages;
            Context = context;
        }

        public void ExportResult(int countRunId)
        {
            FlashGrow20.Data.IStorage viewStorage = Context.viewsData.storage;
            FlashGrow20.Data.IStorage storage = Context.SettingsData.storage;
            FlashGrow20.Data.IStorage imagesStorage = Context.ImagesData.storage;

            bool exported = false;
            if (Directory.Exists(PathWhereExport))
            {
                try
                {
                    string sqlReportColumnsLoad = "SELECT * FROM Columns WHERE View = 0 AND FieldOnSource IN ('Id', 'ResultsGroupName', 'Name', 'CountFromAutomaticProcess', 'CreatedTime', 'UTCCreatedTime', 'DeviceSN', 'ExcludedFraction', 'InoculationMode', 'InoculatedVolume', 'CountedVolume', 'DilutionFactor', 'Operator', 'Comments', 'CFUml', 'Count', 'ColonyName', 'MethodName', 'InputValues') ORDER BY Id DESC;";
                    // The Columns rows of view 0, restricted to the listed source fields, give the
                    // shape of an empty table. Naming it ColonyClass makes each row serialize as a
                    // ColonyClass element.
                    DataTable dataTableReportColumns = ViewAdapter.GetEmptyTable(viewStorage.getDataTable(sqlReportColumnsLoad));
                    dataTableReportColumns.TableName = "ColonyClass";

                    // The run filter is spliced in before ORDER BY. If the stored data source has
                    // no ORDER BY, the query stays unfiltered, and only the Select below narrows
                    // the rows.
                    string sqlDataSource = viewStorage.getString("SELECT DataSource FROM Views WHERE Id = 0;").Replace("ORDER BY", string.Format("WHERE ColonyCountRun.Id = {0} ORDER BY", countRunId));
                    DataTable dataTableDataSource = null;
                    if (!string.IsNullOrWhiteSpace(sqlDataSource))
                    {
                        dataTableDataSource = storage.getDataTable(sqlDataSource);
                    }
                    if (dataTableDataSource != null && dataTableDataSource.Rows.Count > 0)
                    {
                        // Only result rows whose Id equals the run id are copied into the
                        // column-shaped table.
                        foreach (DataRow dataRowResults in dataTableDataSource.Select(string.Format("Id = {0}", countRunId)))
                        {
                            dataTableReportColumns.Rows.Add(ViewAdapter.FillLoadRow(dataTableReportColumns.NewRow(), dataRowResults));
                        }
                    }
                    StringBuilder sbColum = new StringBuilder();
                    using (TextWriter writer = new StringWriter(sbColum))
                    {
                        XmlTextWriter xw = new XmlTextWriter(writer);
                        xw.Formatting = Formatting.Indented;

                        // Disposing this writer flushes the XML into sbColum before it is read at
                        // the next step.
                        using (XmlWriter xmlWriter = xw)
                        {
                            // The rename happens after the rows are filled, so only the output
                            // element becomes PlateId.
                            dataTableReportColumns.Columns["Name"].ColumnName = "PlateId";
                            dataTableReportColumns.WriteXml(xmlWriter);
                        }
                    }

                    string xmlReport = sbColum.ToString();
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(xmlReport);
                    // WriteXml produced no declaration, so a standalone one is placed ahead of the
                    // root element.
                    xmlDocument.InsertBefore(xmlDocument.CreateXmlDeclaration("1.0", null, "yes"), xmlDocument.DocumentElement);

                    if (IncludeImages)
                    {
                        string[] fields = { "CapturedImage", "ProcessedImage", "AutoProcessedImage" };
                        string sqlImages = string.Format("SELECT {0} FROM ColonyCountRun WHERE Id = {1};", string.Join(", ", fields), countRunId);
                        // If the run has no row, Rows[0] throws. The catch below then toasts the
                        // error, and the run is recorded as not exported.
                        DataRow dataRowReports = storage.getDataTable(sqlImages).Rows[0];

                        // Add images inside the export file
                        foreach (string field in fields)
                        {
                            // A null image path is skipped, and any unreadable image
                            // aborts the whole file.
                            if (dataRowReports.IsNull(field)) continue;
                            AppendImageElementToXmlDocument(Context.ImageHandler.ReadImage((string)dataRowReports[field]), field, xmlDocument);
                        }
                    }

                    // The file name is the run id padded to eight digits, so run 42 becomes
                    // 00000042.xml, and a repeat export overwrites it.
                    xmlDocument.Save(Path.Combine(PathWhereExport, string.Format("{0:D8}.xml", countRunId)));
                    exported = true;
                }
                catch (Exception ex)
                {
                    Context.Toast("Error exporting results:\n" + ex.Message);
                }
            }
            else
            {
                Context.Toast(NewAppFG2.Properties.Resources.RemotePathFolderDoesNotExist);
            }

            // This runs after success, failure and a missing folder alike. It stores 1 only when
            // the file was saved, so failed attempts are logged as 0.
            storage.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO ExportedCountRun (CountRunId, Exported) VALUES ({0}, {1});", countRunId, exported ? 1 : 0), true);

        }

        /// <summary>
        /// Re-encodes the image as PNG and wraps its bytes in one base64 element named after the
        /// field. Fragment conformance lets that lone element be written without a declaration. It
        /// is then parsed into a fragment and appended as the last child of the document's root.
        /// </summary>
        private static void AppendImageElementToXmlDocument(Image image, string elementName, XmlDocument xmlDocument)
        {
            StringBuilder sb = new StringBuilder();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, ImageFormat.Png);
                memoryStream.Position = 0;

                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                xmlWriterSettings.ConformanceLevel = ConformanceLevel.Fragment;
                using (var xmlWriter = XmlWriter.Create(sb, xmlWriterSettings))
                {
                    xmlWriter.WriteStartElement(elementName);
                    byte[] bytes = memoryStream.ToArray();
                    xmlWriter.WriteBase64(bytes, 0, bytes.Length);
                    xmlWriter.WriteEndElement();
                }
            }

            XmlDocumentFragment fragment = xmlDocument.CreateDocumentFragment();
            fragment.InnerXml = sb.ToString();
            xmlDocument.DocumentElement.AppendChild(fragment);
        }
    }
}
