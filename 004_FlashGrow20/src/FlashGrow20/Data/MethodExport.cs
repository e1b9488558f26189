/*
 * Serializes stored counting methods into one XML file. createXML walks the rows of methods2Export
 * and asks getXMLMethodText for one <method> element per row Id. It wraps the elements in a
 * <methodSet> root and writes the text as UTF-8, creating the target folder when needed.
 * getXMLMethodText reads the CountSettings row, its linked lighting mode, image resolution,
 * results group and spiral mode, and the latest database version through storage, then appends the
 * method's active colony classes from getXMLColonyClassSettings. The XML is assembled by string
 * concatenation, so the element layout is fixed by the order of the Append calls. storage must be
 * set before any export, and path2XML must be set before the parameterless createXML.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Security;
using GraphicTools;

namespace FlashGrow20.Data
{
    /// <summary>
    /// Holds the export inputs as settable properties, so an instance can be built empty and filled
    /// later; nothing is read from storage until createXML runs.
    /// </summary>
    class MethodExport
    {
        #region Properties

        /// <summary>
        /// Rows to export; each must carry an Id column typed as Int32, because createXML reads it
        /// with Field&lt;int&gt;, which casts rather than converts.
        /// </summary>
        public DataTable methods2Export { get; set; }
        /// <summary>
        /// Target file path; createXML(string) overwrites this value before writing.
        /// </summary>
        public string path2XML { get; set; }
        public IStorage storage { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Leaves all three properties null; they must be assigned before createXML is called.
        /// </summary>
        public MethodExport() { }

        /// <summary>
        /// Leaves path2XML null, so pair this constructor with createXML(string path2XML).
        /// </summary>
        public MethodExport(DataTable methods2Export, IStorage storage)
        {
            this.methods2Export = methods2Export;
            this.storage = storage;
        }

        public MethodExport(DataTable methods2Export, IStorage storage, string path2XML)
        {
            this.methods2Export = methods2Export;
            this.path2XML = path2XML;
            this.storage = storage;
        }

        #endregion Constructor

        #region public functions

        /// <summary>
        /// Stores the path in path2XML, so it stays set for later parameterless calls, then runs
        /// the normal export.
        /// </summary>
        public void createXML(string path2XML)
        {
            this.path2XML = path2XML;
            createXML();
        }

        /// <summary>
        /// This function runs through the list of methods to export and creates XML structure
        /// </summary>
        public void createXML()
        {
            // Preconditions for the export: a non-blank path and a storage to query.
            // methods2Export is not checked here and is dereferenced in the loop below.
            Trace.Assert(path2XML != null);
            Trace.Assert(storage != null);
            Trace.Assert(path2XML.Trim().Length > 0);

            //Generating XML collection
            StringBuilder XML = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<methodSet>\r\n");
            // Each row becomes one <method> element followed by CRLF. When getXMLMethodText
            // returns null for an Id, StringBuilder.Append ignores the null, so that row leaves
            // only an empty line in the file.
            foreach (DataRow method in methods2Export.Rows)
            {
                XML.Append(getXMLMethodText(method.Field<int>("Id")));
                XML.Append("\r\n");
            }
            XML.Append("</methodSet>");

            //Writing the xml to file.
            if (!Directory.Exists(Path.GetDirectoryName(path2XML)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path2XML));
            }
            // WriteAllText replaces any existing file, and Encoding.UTF8 writes a byte order mark
            // before the text, matching the encoding named in the declaration.
            File.WriteAllText(path2XML, XML.ToString(),Encoding.UTF8);
        }

        #endregion Public functions

        #region private functions

        /// <summary>
        /// Gets the XML text to be exported for one method by calling storage. 
        /// </summary>
        /// <param name="Id">Id of the method</param>
        /// <returns>The XML text to be exported</returns>
        public string getXMLMethodText(int Id)
        {
            // Builds one <method> element. Name and description are escaped, other values go into the text verbatim, and the element order
            // here is the order the file is written in.
            StringBuilder XML = new StringBuilder("<method>\r\n");
            Trace.Assert(true);
            Trace.Assert(storage != null);
            // Every lookup takes the Id as a number and reaches the linked rows through subqueries
            // on CountSettings, so each table read depends only on this method's Id.
            DataTable CountSettings = storage.getDataTable("SELECT * FROM CountSettings WHERE Id=" + Id.ToString() + ";");
            DataTable LightingMode = storage.getDataTable("SELECT * FROM LightingMode where Id=(SELECT LightingMode FROM CountSettings WHERE Id=" + Id.ToString() + ");");
            DataTable ImageResolution = storage.getDataTable("SELECT * FROM ImageResolution where Id=(SELECT ImageResolution FROM CountSettings WHERE Id=" + Id.ToString() + ");");
            // A discarded results group yields no row. The group is then written blank (id 0),
            // as MethodFiller leaves it blank when it reads such a method.
            DataTable ResultsGroup = storage.getDataTable("SELECT * FROM ResultsGroup where Id=(SELECT ResultsGroup FROM CountSettings WHERE Id=" + Id.ToString() + ") AND DiscardedTime is null;");
            if (ResultsGroup.Rows.Count == 0)
            {
                // The blank row keeps name and text as DBNull, which Field<string> turns into
                // null, so <name> and <text> are written empty while <id> is 0.
                DataRow blankGroup = ResultsGroup.NewRow();
                blankGroup["Id"] = 0L;
                ResultsGroup.Rows.Add(blankGroup);
            }
            DataTable SpiralMode = storage.getDataTable("SELECT * FROM SpiralMode where Id=(SELECT SpiralMode FROM CountSettings WHERE Id=" + Id.ToString() + ");");
            // All 'BD' version rows, newest first; only the first row is used, so at least one
            // such row must exist.
            DataTable DBVersion = storage.getDataTable("SELECT * FROM Versions WHERE Type='BD' Order By UpdatedTime DESC;");

            // All queries above have already run; an Id that matches zero or several CountSettings
            // rows yields null instead of XML.
            if (CountSettings.Rows.Count != 1)
            {
                return null;
            }
            XML.Append("<name>" + SecurityElement.Escape(CountSettings.Rows[0].Field<string>("Name")) + "</name>\r\n");
            // Records the database version the method was exported from, taken from the newest
            // 'BD' row.
            XML.Append("<DBVersion>" + DBVersion.Rows[0].Field<string>("VersionNumber") + "</DBVersion>\r\n");
            XML.Append("<description>" + SecurityElement.Escape(CountSettings.Rows[0].Field<string>("Description")) + "</description>\r\n");
            // double.ToString() and the other ToString calls here use the current thread culture,
            // so decimal separators in the file follow that setting.
            XML.Append("<exposureTime>" + CountSettings.Rows[0].Field<double>("ExposureTime").ToString() + "</exposureTime>\r\n");
            XML.Append("<lightingMode>\r\n");
            // The lighting id comes from the CountSettings foreign key, while imageResolution and
            // spiralMode take the id from the joined row; both give the same number when the
            // linked row exists.
            XML.Append("\t<id>" + CountSettings.Rows[0].Field<long>("LightingMode").ToString() + "</id>\r\n");
            XML.Append("\t<name>" + LightingMode.Rows[0].Field<string>("Name") + "</name>\r\n");
            XML.Append("</lightingMode>\r\n");
            XML.Append("<imageResolution>\r\n");
            XML.Append("\t<id>" + ImageResolution.Rows[0].Field<long>("Id").ToString() + "</id>\r\n");
            XML.Append("\t<name>" + ImageResolution.Rows[0].Field<string>("Name") + "</name>\r\n");
            XML.Append("\t<width>" + ImageResolution.Rows[0].Field<long>("width").ToString() + "</width>\r\n");
            XML.Append("\t<height>" + ImageResolution.Rows[0].Field<long>("height").ToString() + "</height>\r\n");
            XML.Append("</imageResolution>\r\n");
            XML.Append("<plateDiameter>" + CountSettings.Rows[0].Field<double>("PlateDiameter").ToString() + "</plateDiameter>\r\n");
            XML.Append("<imageDiameter>" + CountSettings.Rows[0].Field<double>("imageDiameter").ToString() + "</imageDiameter>\r\n");
            XML.Append("<offsetX>" + CountSettings.Rows[0].Field<double>("offsetX").ToString() + "</offsetX>\r\n");
            XML.Append("<offsetY>" + CountSettings.Rows[0].Field<double>("offsetY").ToString() + "</offsetY>\r\n");
            XML.Append("<smoothing>" + CountSettings.Rows[0].Field<long>("smoothing").ToString() + "</smoothing>\r\n");
            XML.Append("<fillHoles>" + CountSettings.Rows[0].Field<long>("fillHoles").ToString() + "</fillHoles>\r\n");
            // From here through shapeMode the values are read untyped through the indexer, so any
            // column type is accepted and a DBNull becomes an empty element.
            XML.Append("<flatGradient>" + CountSettings.Rows[0]["flatGradient"].ToString() + "</flatGradient>\r\n");
            XML.Append("<crestConnection>" + CountSettings.Rows[0]["crestConnection"].ToString() + "</crestConnection>\r\n");
            XML.Append("<flatDiff>" + CountSettings.Rows[0]["flatDiff"].ToString() + "</flatDiff>\r\n");
            XML.Append("<ctrGradient>" + CountSettings.Rows[0]["ctrGradient"].ToString() + "</ctrGradient>\r\n");
            XML.Append("<ctrAccutance>" + CountSettings.Rows[0]["ctrAccutance"].ToString() + "</ctrAccutance>\r\n");
            XML.Append("<thrToBack>" + CountSettings.Rows[0]["thrToBack"].ToString() + "</thrToBack>\r\n");
            XML.Append("<colorThreshold>" + CountSettings.Rows[0]["colorThreshold"].ToString() + "</colorThreshold>\r\n");
            XML.Append("<chromaWeight>" + CountSettings.Rows[0]["chromaWeight"].ToString() + "</chromaWeight>\r\n");
            XML.Append("<latitude>" + CountSettings.Rows[0]["latitude"].ToString() + "</latitude>\r\n");
            XML.Append("<ridgeAngle>" + CountSettings.Rows[0]["RidgeAngle"].ToString() + "</ridgeAngle>\r\n");
            XML.Append("<mergeLatitude>" + CountSettings.Rows[0]["mergeLatitude"].ToString() + "</mergeLatitude>\r\n");
            XML.Append("<minRelSizeBar>" + CountSettings.Rows[0]["minRelSizeBar"].ToString() + "</minRelSizeBar>\r\n");
            XML.Append("<backless>" + CountSettings.Rows[0]["backless"].ToString() + "</backless>\r\n");
            XML.Append("<shapeMinDistance>" + CountSettings.Rows[0]["shapeMinDistance"].ToString() + "</shapeMinDistance>\r\n");
            XML.Append("<shapeMaxOverlap>" + CountSettings.Rows[0]["shapeMaxOverlap"].ToString() + "</shapeMaxOverlap>\r\n");
            XML.Append("<shapeMode>" + CountSettings.Rows[0]["shapeMode"].ToString() + "</shapeMode>\r\n");
            XML.Append("<resultsGroup>\r\n");
            XML.Append("\t<id>" + ResultsGroup.Rows[0].Field<long>("Id").ToString() + "</id>\r\n");
            XML.Append("\t<name>" + ResultsGroup.Rows[0].Field<string>("name") + "</name>\r\n");
            XML.Append("\t<text>" + ResultsGroup.Rows[0].Field<string>("text") + "</text>\r\n");
            XML.Append("</resultsGroup>\r\n");
            XML.Append("<spiralMode>\r\n");
            XML.Append("\t<id>" + SpiralMode.Rows[0].Field<long>("Id").ToString() + "</id>\r\n");
            XML.Append("\t<name>" + SpiralMode.Rows[0].Field<string>("name") + "</name>\r\n");
            XML.Append("\t<comments>" + SpiralMode.Rows[0].Field<string>("comments") + "</comments>\r\n");
            // A null volume prints as an empty string, giving e.g. <Volume3></Volume3>.
            XML.Append("\t<Volume1>" + SpiralMode.Rows[0].Field<double?>("Volume1").ToString() + "</Volume1>\r\n");
            XML.Append("\t<Volume2>" + SpiralMode.Rows[0].Field<double?>("Volume2").ToString() + "</Volume2>\r\n");
            XML.Append("\t<Volume3>" + SpiralMode.Rows[0].Field<double?>("Volume3").ToString() + "</Volume3>\r\n");
            XML.Append("\t<Volume4>" + SpiralMode.Rows[0].Field<double?>("Volume4").ToString() + "</Volume4>\r\n");
            XML.Append("\t<Volume5>" + SpiralMode.Rows[0].Field<double?>("Volume5").ToString() + "</Volume5>\r\n");
            XML.Append("\t<Volume6>" + SpiralMode.Rows[0].Field<double?>("Volume6").ToString() + "</Volume6>\r\n");
            XML.Append("</spiralMode>\r\n");
            XML.Append("<inoculatedVolume>" + CountSettings.Rows[0].Field<double>("inoculatedVolume").ToString() + "</inoculatedVolume>\r\n");
            XML.Append("<dilutionFactor>" + CountSettings.Rows[0].Field<double>("dilutionFactor").ToString() + "</dilutionFactor>\r\n");
            XML.Append("<lineWidth>" + CountSettings.Rows[0].Field<double>("lineWidth").ToString() + "</lineWidth>\r\n");
            XML.Append("<plateLimitsColor>" + CountSettings.Rows[0].Field<long>("plateLimitsColor").ToString() + "</plateLimitsColor>\r\n");
            XML.Append("<imageLimitsColor>" + CountSettings.Rows[0].Field<long>("imageLimitsColor").ToString() + "</imageLimitsColor>\r\n");
            XML.Append("<countedLimitsColor>" + CountSettings.Rows[0].Field<long>("countedLimitsColor").ToString() + "</countedLimitsColor>\r\n");
            XML.Append("<spiralGridColor>" + CountSettings.Rows[0].Field<long>("spiralGridColor").ToString() + "</spiralGridColor>\r\n");
            XML.Append("<inputValues>" + CountSettings.Rows[0].Field<long>("inputValues").ToString() + "</inputValues>\r\n");
            XML.Append("<manualCorrection>" + CountSettings.Rows[0].Field<long>("manualCorrection").ToString() + "</manualCorrection>\r\n");
            XML.Append("<autoInc>" + CountSettings.Rows[0].Field<long>("AutoInc").ToString() + "</autoInc>\r\n");
            // The colony classes are nested inside this <method> element, just before its closing
            // tag.
            XML.Append(getXMLColonyClassSettings(Id));
            XML.Append("\r\n");
            XML.Append("</method>");
            return XML.ToString();
        }


        /// <summary>
        /// Gets the XML text for the colony class settings. 
        /// </summary>
        /// <param name="CountSettings_ID">The id of the method (CountSettings.Id)</param>
        /// <returns>The exported list of colony classes as a string with XML structure. </returns>
        public string getXMLColonyClassSettings(int CountSettings_ID)
        {
            // Produces <colonyClassSettings> with one <colony> per active class of the method,
            // ordered by Id; with no classes the result is only the open and close tags.
            StringBuilder XML = new StringBuilder("<colonyClassSettings>\r\n");
            DataTable ColonyClassSettings = storage.getDataTable("SELECT * FROM ColonyClassSettings where CountSettings=" + CountSettings_ID.ToString() + " AND DiscardedTime is null Order by Id;");
            if (ColonyClassSettings != null)
            {
                foreach (DataRow ColonyClass in ColonyClassSettings.Rows)
                {
                    XML.Append("\t<colony>\r\n");
                    XML.Append("\t\t<name>" + ColonyClass.Field<string>("name") + "</name>\r\n");
                    XML.Append("\t\t<comment>" + ColonyClass.Field<string>("comment") + "</comment>\r\n");
                    XML.Append("\t\t<MarkColor>" + ColonyClass.Field<long>("MarkColor").ToString() + "</MarkColor>\r\n");
                    XML.Append("\t\t<BlobColors>" + ColonyClass.Field<string>("BlobColors") + "</BlobColors>\r\n");
                    // CountMode is written as the value stored on the class row.
                    XML.Append("\t\t<countMode>" + ColonyClass.Field<long>("CountMode").ToString() + "</countMode>\r\n");
                    XML.Append("\t\t<shapeStyle>\r\n");
                    // The shape style is written by name only, resolved with one extra storage
                    // query per colony; its id is not exported.
                    XML.Append("\t\t\t<name>" + storage.getString("SELECT Name FROM ShapeStyle where id=" + ColonyClass.Field<long>("ShapeStyle").ToString() + ";") + "</name>\r\n");
                    XML.Append("\t\t</shapeStyle>\r\n");
                    XML.Append("\t\t<minDiameter>" + ColonyClass.Field<double>("minDiameter").ToString() + "</minDiameter>\r\n");
                    XML.Append("\t\t<maxDiameter>" + ColonyClass.Field<double>("maxDiameter").ToString() + "</maxDiameter>\r\n");
                    // Nullable limits and CFU thresholds print empty when null, as with the spiral
                    // volumes.
                    XML.Append("\t\t<lowerLimit>" + ColonyClass.Field<long?>("lowerLimit").ToString() + "</lowerLimit>\r\n");
                    XML.Append("\t\t<upperLimit>" + ColonyClass.Field<long?>("upperLimit").ToString() + "</upperLimit>\r\n");
                    XML.Append("\t\t<CFUWarning>" + ColonyClass.Field<double?>("CFUWarning").ToString() + "</CFUWarning>\r\n");
                    XML.Append("\t\t<CFUAlarm>" + ColonyClass.Field<double?>("CFUAlarm").ToString() + "</CFUAlarm>\r\n");
                    XML.Append("\t</colony>\r\n");
                }
            }
            XML.Append("</colonyClassSettings>");
            return XML.ToString();
        }

        #endregion private functions
    }
}
