/*
 * Builds Method objects, including their lighting, resolution, results-group, spiral-mode and
 * colony settings, from XML nodes, and writes them into the settings store. fillMethod reads each
 * value from a fixed child path and hands the colony list to fillColonyClassSettings and
 * fillColony. saveMethod first looks for an active CountSettings row with the same name. On a
 * clash it either skips the method or opens a rename dialog, whose nameChanged event calls
 * f_nameChanged to save again using the method and context kept in fields. Otherwise it assigns
 * fresh ids and passes the method to SQLiteStorage_Settings.WriteMethod.
 */
namespace FlashGrow20.Data
{
    using NewAppFG2;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Xml;

    internal class MethodFiller_string_XMLNode : MethodFiller<XmlNode>
    {
        /// <summary>
        /// Set by each saveMethod call so that f_nameChanged, which only receives the dialog as
        /// sender, knows which method and context to save after a rename.
        /// </summary>
        private Method method;
        private ProcessContext context;
        private IStorage storage;
        
        /// <summary>
        /// Every path is required: a missing child makes SelectSingleNode return null and reading
        /// InnerText throws. Numbers go through double.Parse or long.Parse without a culture, so
        /// they follow the current culture's format.
        /// </summary>
        public Method fillMethod(XmlNode node) {
            string str;
            Method retVal = new Method();
            retVal.name = node.SelectSingleNode("name").InnerText;
            retVal.description = node.SelectSingleNode("description").InnerText;
            retVal.exposureTime = double.Parse(node.SelectSingleNode("exposureTime").InnerText);
            retVal.lightingMode = new LightingMode();
            retVal.lightingMode.id = long.Parse(node.SelectSingleNode("lightingMode/id").InnerText);
            retVal.lightingMode.name = node.SelectSingleNode("lightingMode/name").InnerText;
            retVal.imageResolution = new ImageResolution();
            retVal.imageResolution.id = long.Parse(node.SelectSingleNode("imageResolution/id").InnerText);
            retVal.imageResolution.name = node.SelectSingleNode("imageResolution/name").InnerText;
            retVal.imageResolution.width = long.Parse(node.SelectSingleNode("imageResolution/width").InnerText);
            retVal.imageResolution.height = long.Parse(node.SelectSingleNode("imageResolution/height").InnerText);
            retVal.plateDiameter = double.Parse(node.SelectSingleNode("plateDiameter").InnerText);
            retVal.imageDiameter = double.Parse(node.SelectSingleNode("imageDiameter").InnerText);
            retVal.offsetX = double.Parse(node.SelectSingleNode("offsetX").InnerText);
            retVal.offsetY = double.Parse(node.SelectSingleNode("offsetY").InnerText);
            retVal.smoothing = long.Parse(node.SelectSingleNode("smoothing").InnerText);
            retVal.FlatGradient = long.Parse(node.SelectSingleNode("flatGradient").InnerText);
            // Any stored value above zero turns the flag on: "0" gives false, "1" or "5" give
            // true, and a negative value also gives false.
            retVal.FillHoles = long.Parse(node.SelectSingleNode("fillHoles").InnerText) > 0L;
            retVal.CrestConnection = long.Parse(node.SelectSingleNode("crestConnection").InnerText);
            retVal.FlatDiff = long.Parse(node.SelectSingleNode("flatDiff").InnerText);
            retVal.CtrGradient = long.Parse(node.SelectSingleNode("ctrGradient").InnerText);
            retVal.CtrAccutance = long.Parse(node.SelectSingleNode("ctrAccutance").InnerText);
            retVal.ThrToBack = long.Parse(node.SelectSingleNode("thrToBack").InnerText);
            // Keeps the value as loaded alongside ThrToBack, so later changes to ThrToBack can be
            // compared with or reset to it.
            retVal.StoredThrToBack = retVal.ThrToBack;
            retVal.ColorThreshold = long.Parse(node.SelectSingleNode("colorThreshold").InnerText);
            retVal.ChromaWeight = long.Parse(node.SelectSingleNode("chromaWeight").InnerText);
            retVal.Latitude = long.Parse(node.SelectSingleNode("latitude").InnerText);
            retVal.RidgeAngle = long.Parse(node.SelectSingleNode("ridgeAngle").InnerText);
            retVal.MergeLatitude = int.Parse(node.SelectSingleNode("mergeLatitude").InnerText);
            retVal.MinRelSizeBar = long.Parse(node.SelectSingleNode("minRelSizeBar").InnerText);
            retVal.Backless = long.Parse(node.SelectSingleNode("backless").InnerText);
            retVal.ShapeMode = long.Parse(node.SelectSingleNode("shapeMode").InnerText);
            retVal.ShapeMinDistance = long.Parse(node.SelectSingleNode("shapeMinDistance").InnerText);
            retVal.ShapeMaxOverlap = long.Parse(node.SelectSingleNode("shapeMaxOverlap").InnerText);
            retVal.resultsGroup = new ResultsGroup();
            retVal.resultsGroup.id = long.Parse(node.SelectSingleNode("resultsGroup/id").InnerText);
            retVal.resultsGroup.name = node.SelectSingleNode("resultsGroup/name").InnerText;
            retVal.resultsGroup.text = node.SelectSingleNode("resultsGroup/text").InnerText;
            retVal.spiralMode = new SpiralMode();
            retVal.spiralMode.id = long.Parse(node.SelectSingleNode("spiralMode/id").InnerText);
            retVal.spiralMode.name = node.SelectSingleNode("spiralMode/name").InnerText;
            retVal.spiralMode.comments = node.SelectSingleNode("spiralMode/comments").InnerText;
            // The six volumes are optional: empty or whitespace-only text gives null, while "0.5"
            // gives 0.5. XPath is case-sensitive, so these capitalised element names must match
            // exactly.
            if ((str = node.SelectSingleNode("spiralMode/Volume1").InnerText.Trim()) != string.Empty) {
                retVal.spiralMode.volume1 = new double?(double.Parse(str));
            }
            else {
                retVal.spiralMode.volume1 = null;
            }
            if ((str = node.SelectSingleNode("spiralMode/Volume2").InnerText.Trim()) != string.Empty) {
                retVal.spiralMode.volume2 = new double?(double.Parse(str));
            }
            else {
                retVal.spiralMode.volume2 = null;
            }
            if ((str = node.SelectSingleNode("spiralMode/Volume3").InnerText.Trim()) != string.Empty) {
                retVal.spiralMode.volume3 = new double?(double.Parse(str));
            }
            else {
                retVal.spiralMode.volume3 = null;
            }
            if ((str = node.SelectSingleNode("spiralMode/Volume4").InnerText.Trim()) != string.Empty) {
                retVal.spiralMode.volume4 = new double?(double.Parse(str));
            }
            else {
                retVal.spiralMode.volume4 = null;
            }
            if ((str = node.SelectSingleNode("spiralMode/Volume5").InnerText.Trim()) != string.Empty) {
                retVal.spiralMode.volume5 = new double?(double.Parse(str));
            }
            else {
                retVal.spiralMode.volume5 = null;
            }
            if ((str = node.SelectSingleNode("spiralMode/Volume6").InnerText.Trim()) != string.Empty) {
                retVal.spiralMode.volume6 = new double?(double.Parse(str));
            }
            else {
                retVal.spiralMode.volume6 = null;
            }
            // Although the property is nullable, the value is required here: empty text makes
            // double.Parse throw instead of storing null.
            retVal.inoculatedVolume = new double?(double.Parse(node.SelectSingleNode("inoculatedVolume").InnerText));
            retVal.dilutionFactor = new double?(double.Parse(node.SelectSingleNode("dilutionFactor").InnerText));
            retVal.lineWidth = double.Parse(node.SelectSingleNode("lineWidth").InnerText);
            retVal.plateLimitsColor = long.Parse(node.SelectSingleNode("plateLimitsColor").InnerText);
            retVal.imageLimitsColor = long.Parse(node.SelectSingleNode("imageLimitsColor").InnerText);
            retVal.countedLimitsColor = long.Parse(node.SelectSingleNode("countedLimitsColor").InnerText);
            retVal.SpiralGridColor = long.Parse(node.SelectSingleNode("spiralGridColor").InnerText);
            retVal.inputValues = long.Parse(node.SelectSingleNode("inputValues").InnerText);
            retVal.manualCorrection = long.Parse(node.SelectSingleNode("manualCorrection").InnerText);
            retVal.autoInc = long.Parse(node.SelectSingleNode("autoInc").InnerText);
            // If the colonyClassSettings element is missing, the null node makes
            // fillColonyClassSettings throw on its first call.
            retVal.colonyClassSettings = fillColonyClassSettings(node.SelectSingleNode("colonyClassSettings"));
            return retVal;
        }

        /// <summary>
        /// Collects the direct colony children in document order. With no colony elements, the
        /// settings get an empty list rather than null.
        /// </summary>
        static ColonyClassSettings fillColonyClassSettings(XmlNode node) {
            ColonyClassSettings retVal = new ColonyClassSettings();
            List<Colony> myColonies = new List<Colony>();
            XmlNodeList colonyNodes = node.SelectNodes("colony");
            foreach (XmlNode colonyNode in colonyNodes) {
                myColonies.Add(fillColony(colonyNode));
            }
            retVal.Colonies = myColonies;
            return retVal;
        }

        /// <summary>
        /// Name, comment, colours, count mode, shape style and diameters are required. Only the two
        /// limits and the two CFU thresholds may be blank, and blank becomes null.
        /// </summary>
        static Colony fillColony(XmlNode node) {
            string str;
            Colony retVal = new Colony();
            retVal.name = node.SelectSingleNode("name").InnerText;
            retVal.comment = node.SelectSingleNode("comment").InnerText;
            retVal.MarkColor = long.Parse(node.SelectSingleNode("MarkColor").InnerText);
            retVal.BlobColors = node.SelectSingleNode("BlobColors").InnerText;
            // The element names here mix cases (countMode, but MarkColor and BlobColors), and each
            // must match the XML exactly.
            retVal.CountMode = int.Parse(node.SelectSingleNode("countMode").InnerText);
            retVal.shapeStyleName = node.SelectSingleNode("shapeStyle/name").InnerText;
            retVal.minDiameter = double.Parse(node.SelectSingleNode("minDiameter").InnerText);
            // Remembers the diameter as loaded, as StoredThrToBack does for the threshold.
            retVal.StoredMinDiameter = retVal.minDiameter;
            retVal.maxDiameter = double.Parse(node.SelectSingleNode("maxDiameter").InnerText);
            if ((str = node.SelectSingleNode("lowerLimit").InnerText.Trim()) != string.Empty) {
                retVal.LowerLimit = new long?(long.Parse(str));
            }
            else {
                retVal.LowerLimit = null;
            }
            if ((str = node.SelectSingleNode("upperLimit").InnerText.Trim()) != string.Empty) {
                retVal.UpperLimit = new long?(long.Parse(str));
            }
            else {
                retVal.UpperLimit = null;
            }
            if ((str = node.SelectSingleNode("CFUWarning").InnerText.Trim()) != string.Empty) {
                retVal.CFUWarning = new double?(double.Parse(str));
            }
            else {
                retVal.CFUWarning = null;
            }
            if ((str = node.SelectSingleNode("CFUAlarm").InnerText.Trim()) != string.Empty) {
                retVal.CFUAlarm = new double?(double.Parse(str));
            }
            else {
                retVal.CFUAlarm = null;
            }
            return retVal;
        }
        
        /// <summary>
        /// Raised by the rename dialog. An empty new name leaves the method unsaved. Otherwise the
        /// save runs again with skipRepeated false, so a name that is also taken shows the message
        /// and dialog again.
        /// </summary>
        public void f_nameChanged(object sender, EventArgs e) {
            if (((ChangeMethodName) sender).newMethodName != string.Empty) {
                method.name = ((ChangeMethodName) sender).newMethodName;
                saveMethod(method, context);
            }
        }

        /// <summary>
        /// Ids and CreatedBy are assigned only when the name is free. The fields are overwritten
        /// first so a later rename event acts on this method.
        /// </summary>
        public void saveMethod(Method method, ProcessContext context, bool skipRepeated) {
            this.method = method;
            this.context = context;
            this.storage = context.MethodContext.Storage;
            // Quotes in the name are doubled, so a name like a'b is queried as 'a''b'. A null name
            // is searched as empty. Rows with DiscardedBy set do not count as clashes.
            string pattern = String.Format("SELECT Name FROM CountSettings WHERE Name='{0}' AND DiscardedBy IS NULL;", (method.name ?? string.Empty).Replace("'", "''"));
            if(storage.getString(pattern) != string.Empty) {
                // In skip mode a clashing method is silently left out, with no message and no
                // write.
                if (skipRepeated) return;

                MessageBox.Show("("+ method.name +") " + NewAppFG2.Properties.Resources.MethodNameAlreadyExists, "Method Import");
                ChangeMethodName namer = new ChangeMethodName();
                namer.currentMethodName = method.name;
                namer.nameChanged += new EventHandler(f_nameChanged);
                // The dialog is modal and the method returns right after it. Any write for a
                // clashing name happens only through f_nameChanged during the dialog.
                namer.ShowDialog();
                return;
            }
            storage.getString("SELECT name FROM ResultsGroup Where id=" + method.resultsGroup.id + " AND DiscardedTime is null;");
            method.Id = storage.getNextId("CountSettings");
            // Colonies get consecutive ids in list order, starting from the next
            // ColonyClassSettings id. For example, a next id of 40 with three colonies gives 40,
            // 41 and 42.
            int @int = storage.getNextId("ColonyClassSettings");
            using (List<Colony>.Enumerator enumerator = method.colonyClassSettings.Colonies.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    Colony current = enumerator.Current;
                    current.id = @int;
                    @int++;
                }
            }
            method.CreatedBy = context.UserID;
            // The cast requires the context's storage to be a SQLiteStorage_Settings. Any other
            // IStorage throws InvalidCastException here.
            SQLiteStorage_Settings storeMethod = (SQLiteStorage_Settings) storage;
            storeMethod.WriteMethod(method);
        }

        /// <summary>
        /// Shorthand that always takes the prompting path on a name clash.
        /// </summary>
        public void saveMethod(Method method, ProcessContext context) {
            saveMethod(method, context, false);
        }
    }
}
