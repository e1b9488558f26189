/*
 * Turns stored method rows back into Method and ColonyClassSettings objects. MethodFiller_Storage
 * is created either with a known CountSettings Id or with a method name that it resolves to the
 * newest active Id. fillMethod(IStorage) then reads CountSettings and its linked lighting mode,
 * image resolution, results group and spiral mode into a new Method. fillColonies uses that
 * Method's Id to load its active colony classes, so it follows fillMethod.
 * FillSpiralModeInformation is shared by fillMethod and GetInfoForCurrentSpiralMode and also sets
 * the method's inoculated volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace FlashGrow20.Data
{
    public class MethodFiller<T> : IDisposable
    {
        /// <summary>
        /// fillMethod is not virtual, so a call through a MethodFiller&lt;IStorage&gt; reference
        /// reaches this version and returns null; MethodFiller_Storage's own fillMethod runs only
        /// when called through that derived type.
        /// </summary>
        public Method fillMethod(T origin)
        {
            return null;
        }

        #region IDisposable Members

        /// <summary>
        /// Explicit implementation with an empty body: reachable only through IDisposable, e.g. a
        /// using block, and it releases nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        #endregion IDisposable Members
    }

    class MethodFiller_Storage : MethodFiller<IStorage>
    {
        #region Private Properties

        /// <summary>
        /// id is the CountSettings row to load; name is read from that row by fillMethod and stays
        /// null until then.
        /// </summary>
        int id;
        string name;
        public int Id { get { return id; } set { id = value; } }
        private string Name { get { return name; } set { name = value; } }


        #endregion

        #region Constructors

        /// <summary>
        /// Takes the Id without checking storage; a missing or discarded method shows up later as a
        /// null from fillMethod.
        /// </summary>
        public MethodFiller_Storage(int id)
        {
            Id = id;
        }

        public MethodFiller_Storage(IStorage storage, string name)
        {
            // Single quotes in the name are doubled so they stay inside the SQL literal, e.g.
            // Plate 'A' becomes 'Plate ''A'''; a null name searches for ''. With several active
            // methods of one name, the ordering puts the newest by CreatedTime first.
            string idText = storage.getString("Select Id From CountSettings Where name='" + (name ?? "").Replace("'", "''") + "' And DiscardedTime is null order by CreatedTime desc;");
            // An empty or null result means no active method has that name.
            if (String.IsNullOrEmpty(idText))
            {
                throw new ArgumentException("The Method " + name + " is not an active method of the provided storage.", "name");
            }
            // Int32.Parse throws if the returned text is not a whole number within int range.
            Id = Int32.Parse(idText);
        }

        #endregion Constructors

        #region Functions

        /// <summary>
        /// Gathers the information of the spiral mode of the method so that it can be stored in the DB without accessing
        /// the Storage in particular ways.
        /// </summary>
        /// <param name="method">The method</param>
        /// <param name="storage">The storage that contains it.</param>
        public void GetInfoForCurrentSpiralMode(Method method, IStorage storage)
        {
            // method.spiralMode must already be set, since its id is used to reread the row. The
            // method's own inoculatedVolume is passed as the fallback, so for ids outside 1 to 21
            // the volume keeps its current value.
            DataTable SpiralMode = storage.getDataTable("SELECT * FROM SpiralMode where Id=" + method.spiralMode.id.ToString() + ";");
            FillSpiralModeInformation(method, SpiralMode,method.inoculatedVolume);
        }

        /// <summary>
        /// Method to fill the Spiral mode information into the Method. 
        /// </summary>
        /// <param name="method">The method to be filled</param>
        /// <param name="SpiralMode">The spiral mode in a Data table format as obtained from storage</param>
        /// <param name="inoculatedVolumeWhenSpread">This value comes from the countSettings. It is used to fill the inoculated volume when
        /// there is no direct link with the spiral mode.</param>
        private void FillSpiralModeInformation(Method method, DataTable SpiralMode, double? inoculatedVolumeWhenSpread)
        {
            // The previous spiral mode object is replaced, not updated. At least one row is
            // required because Rows[0] is read.
            method.spiralMode = new SpiralMode();
            method.spiralMode.id = (SpiralMode.Rows[0].Field<long>("Id"));
            method.spiralMode.name = (SpiralMode.Rows[0].Field<string>("name"));
            method.spiralMode.comments = (SpiralMode.Rows[0].Field<string>("comments"));
            method.spiralMode.volume1 = SpiralMode.Rows[0].Field<double?>("Volume1");
            method.spiralMode.volume2 = SpiralMode.Rows[0].Field<double?>("Volume2");
            method.spiralMode.volume3 = SpiralMode.Rows[0].Field<double?>("Volume3");
            method.spiralMode.volume4 = SpiralMode.Rows[0].Field<double?>("Volume4");
            method.spiralMode.volume5 = SpiralMode.Rows[0].Field<double?>("Volume5");
            method.spiralMode.volume6 = SpiralMode.Rows[0].Field<double?>("Volume6");
            method.spiralMode.LimCount = SpiralMode.Rows[0].Field<long?>("LimCount");
            // For ids 1 to 21 the inoculated volume comes from Volume6 scaled by 0.001, e.g.
            // Volume6 = 50 gives 0.05, and a null Volume6 gives 0. Any other id, including 0 or 22
            // and above, uses the volume passed by the caller.
            if ((method.spiralMode.id > 0) && (method.spiralMode.id < 22))
            {
                if (method.spiralMode.volume6 != null)
                {
                    method.inoculatedVolume = method.spiralMode.volume6.Value * 0.001;
                }
                else
                {
                    method.inoculatedVolume = 0;
                }
            }
            else
            {

                method.inoculatedVolume = inoculatedVolumeWhenSpread;
            }
        }

        /// <summary>
        /// Reads the active method with the current Id from storage and fills a new Method object with its settings,
        /// lighting mode, image resolution, results group and spiral mode.
        /// </summary>
        /// <param name="storage">The storage where the method is stored</param>
        /// <returns>The filled method, or null when no active method with this Id exists.</returns>
        public Method fillMethod(IStorage storage)
        {
            Method method = new Method();
            // Takes Name as it stands before this call (null on a first call); it is assigned
            // again before returning, using the name just read.
            method.name = Name;
            // This query also requires DiscardedTime to be null, so a discarded method returns
            // null here.
            DataTable CountSettings = storage.getDataTable("SELECT * FROM CountSettings WHERE Id = " + Id + " AND DiscardedTime IS NULL;");
            if (CountSettings.Rows.Count == 0)
            {
                return null;
            }

            // Name is kept in the filler itself, so later reads of Name return this value.
            Name = CountSettings.Rows[0].Field<string>("Name");

            // Lighting mode, image resolution and spiral mode each need a matching row, since
            // Rows[0] is read from them below; only the results group may be missing.
            DataTable LightingMode = storage.getDataTable("SELECT * FROM LightingMode WHERE Id = (SELECT LightingMode FROM CountSettings WHERE Id = " + Id + ");");
            DataTable ImageResolution = storage.getDataTable("SELECT * FROM ImageResolution WHERE Id = (SELECT ImageResolution FROM CountSettings WHERE Id = " + Id + ");");
            DataTable ResultsGroup = storage.getDataTable("SELECT * FROM ResultsGroup WHERE Id = (SELECT ResultsGroup FROM CountSettings WHERE Id = " + Id + ") AND DiscardedTime IS NULL;");
            DataTable SpiralMode = storage.getDataTable("SELECT * FROM SpiralMode WHERE Id = (SELECT SpiralMode FROM CountSettings WHERE Id = " + Id + ");");

            method.Id = Id;
            method.description = CountSettings.Rows[0].Field<string>("Description");
            method.exposureTime = CountSettings.Rows[0].Field<double>("ExposureTime");
            method.lightingMode = new LightingMode();
            method.lightingMode.id = CountSettings.Rows[0].Field<long>("LightingMode");
            method.lightingMode.name = LightingMode.Rows[0].Field<string>("Name");
            method.imageResolution = new ImageResolution();
            method.imageResolution.id = ImageResolution.Rows[0].Field<long>("Id");
            method.imageResolution.name = ImageResolution.Rows[0].Field<string>("Name");
            method.imageResolution.width = ImageResolution.Rows[0].Field<long>("width");
            method.imageResolution.height = ImageResolution.Rows[0].Field<long>("height");
            method.plateDiameter = CountSettings.Rows[0].Field<double>("PlateDiameter");
            // StoredPlateDiameter and StoredThrToBack keep the values as read; later changes to
            // plateDiameter or ThrToBack leave them unchanged.
            method.StoredPlateDiameter = method.plateDiameter;
            method.imageDiameter = CountSettings.Rows[0].Field<double>("imageDiameter");
            method.offsetX = CountSettings.Rows[0].Field<double>("offsetX");
            method.offsetY = CountSettings.Rows[0].Field<double>("offsetY");
            method.smoothing = CountSettings.Rows[0].Field<long>("smoothing");
            method.FlatGradient = CountSettings.Rows[0].Field<long>("FlatGradient");
            method.CrestConnection = CountSettings.Rows[0].Field<long>("CrestConnection");
            method.FlatDiff = CountSettings.Rows[0].Field<long>("FlatDiff");
            method.CtrGradient = CountSettings.Rows[0].Field<long>("CtrGradient");
            method.CtrAccutance = CountSettings.Rows[0].Field<long>("CtrAccutance");
            method.ThrToBack = CountSettings.Rows[0].Field<long>("ThrToBack");
            method.StoredThrToBack = method.ThrToBack;
            method.ColorThreshold = CountSettings.Rows[0].Field<long>("ColorThreshold");
            method.ChromaWeight = CountSettings.Rows[0].Field<long>("ChromaWeight");
            method.Latitude = CountSettings.Rows[0].Field<long>("Latitude");
            method.RidgeAngle = CountSettings.Rows[0].Field<long>("RidgeAngle");
            // MergeLatitude is narrowed from long to int.
            method.MergeLatitude = (int)CountSettings.Rows[0].Field<long>("mergeLatitude");
            method.MinRelSizeBar = CountSettings.Rows[0].Field<long>("minRelSizeBar");
            method.Backless = CountSettings.Rows[0].Field<long>("backless");
            method.ShapeMode = CountSettings.Rows[0].Field<long>("ShapeMode");
            method.ShapeMinDistance = CountSettings.Rows[0].Field<long>("ShapeMinDistance");
            method.ShapeMaxOverlap = CountSettings.Rows[0].Field<long>("ShapeMaxOverlap");
            // Any stored value above 0 turns FillHoles on; 0 or a negative value leaves it off.
            method.FillHoles = (CountSettings.Rows[0].Field<long>("FillHoles") > 0);
            method.resultsGroup = new ResultsGroup();
            // A discarded or missing results group leaves the new ResultsGroup with its default
            // values.
            if (ResultsGroup.Rows.Count > 0)
            {
                method.resultsGroup.id = ResultsGroup.Rows[0].Field<long>("Id");
                method.resultsGroup.name = ResultsGroup.Rows[0].Field<string>("name");
                method.resultsGroup.text = ResultsGroup.Rows[0].Field<string>("text");
            }
            // The CountSettings inoculatedVolume is only the fallback; for spiral mode ids 1 to
            // 21, Volume6 of the spiral decides it.
            FillSpiralModeInformation(method, SpiralMode, CountSettings.Rows[0].Field<double?>("inoculatedVolume"));

            method.dilutionFactor = CountSettings.Rows[0].Field<double?>("dilutionFactor");
            method.lineWidth = CountSettings.Rows[0].Field<double>("lineWidth");
            method.plateLimitsColor = CountSettings.Rows[0].Field<long>("plateLimitsColor");
            method.imageLimitsColor = CountSettings.Rows[0].Field<long>("imageLimitsColor");
            method.countedLimitsColor = CountSettings.Rows[0].Field<long>("countedLimitsColor");
            method.SpiralGridColor = CountSettings.Rows[0].Field<long>("spiralGridColor");
            method.inputValues = CountSettings.Rows[0].Field<long>("inputValues");
            method.manualCorrection = CountSettings.Rows[0].Field<long>("manualCorrection");
            method.autoInc = CountSettings.Rows[0].Field<long>("AutoInc");
            method.PreviousVersion = CountSettings.Rows[0].Field<long?>("PreviousVersion");
            method.CreatedBy = CountSettings.Rows[0].Field<long>("CreatedBy");
            method.name = Name;
            return method;
        }

        /// <summary>
        /// Fills the colonies information from storage based on what is included in the ColonySettings attached to the Method. 
        /// </summary>
        /// <param name="method">The method from where to get the colony settings</param>
        /// <param name="storage">The storage where the colony settings are stored</param>
        /// <returns>The colony class settings, or null when the method has no active colony classes.</returns>
        public ColonyClassSettings fillColonies(Method method, IStorage storage)
        {
            ColonyClassSettings Colonies = new ColonyClassSettings();
            Colonies.Colonies = new List<Colony>();
            // Two subqueries add ShapeStyleName and CountMode_Mode, resolving the shape style to
            // its Name and the CountMode reference to that row's Mode. They come before the
            // class's own columns. Only active classes are read, ordered by Id.
            DataTable ColoniesFromDB = storage.getDataTable("SELECT (Select Name From ShapeStyle where ShapeStyle.Id=ShapeStyle) as ShapeStyleName,(Select Mode From CountMode where CountMode.id = CountMode) as CountMode_Mode,* FROM ColonyClassSettings where CountSettings=" + method.Id + " AND DiscardedTime is null Order by Id;");
            // A method with no active colony classes gets null, not an empty list.
            if (ColoniesFromDB.Rows.Count == 0)
            {
                return null;
            }

            foreach (DataRow row in ColoniesFromDB.Rows)
            {
                Colony colony = new Colony();
                // The long Id is converted through text; Int32.Parse throws OverflowException for
                // an Id beyond int range.
                colony.id = Int32.Parse(((long)row["Id"]).ToString());
                // Indexer ToString turns a DBNull name, comment or blob color into an empty string
                // rather than null.
                colony.name = row["Name"].ToString();
                colony.KeptBlobColors = row["BlobColors"].ToString();
                // CountMode holds the Mode value from the CountMode table, not the CountMode
                // reference stored on the class row.
                colony.CountMode = Int32.Parse(row["CountMode_Mode"].ToString());
                colony.CFUAlarm = row.Field<double?>("CFUAlarm");
                colony.CFUWarning = row.Field<double?>("CFUWarning");
                colony.comment = row["Comment"].ToString();
                colony.LowerLimit = row.Field<long?>("LowerLimit");
                colony.UpperLimit = row.Field<long?>("UpperLimit");
                // These direct casts need non-null values of exactly long and double; a DBNull or
                // another numeric type throws InvalidCastException.
                colony.MarkColor = (long)row["MarkColor"];
                colony.maxDiameter = (double)row["maxDiameter"];
                colony.minDiameter = (double)row["minDiameter"];
                colony.StoredMinDiameter = colony.minDiameter;
                colony.shapeStyleName = row["ShapeStyleName"].ToString();
                colony.PreviousVersion = row.Field<long?>("PreviousVersion");
                // IdxCountResult is the list position taken before Add, so the classes get 0, 1, 2
                // and so on in Id order.
                colony.IdxCountResult = Colonies.Colonies.Count;
                Colonies.Colonies.Add(colony);
            }

            return Colonies;
        }
        #endregion Functions
    }
}
