using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// The methods (count settings) of the settings store and the one in use, with the values of
    /// the plate being counted.
    /// </summary>
    [System.ComponentModel.TypeDescriptionProvider(typeof(PropertyChangedDescriptionProvider))]
    public partial class MethodContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IStorage Storage { get; set; }
        public int UserId { get; set; }

        Method currentMethod;
        public Method CurrentMethod { get { return currentMethod; } set { currentMethod = value; NotifyPropertyChanged(nameof(CurrentMethod)); NotifyPropertyChanged("CurrentMethodName"); } }

        Colony currentColony;
        public Colony CurrentColony { get { return currentColony; } set { currentColony = value; NotifyPropertyChanged("CurrentColonyName"); } }

        public List<Colony> CurrentMethodColonies { get { return CurrentMethod?.colonyClassSettings?.Colonies; } }

        string plateId, blobColors, comments;
        bool isReprocessed;
        public string PlateId { get { return plateId; } set { plateId = value; NotifyPropertyChanged(nameof(PlateId)); } }
        public string Comments { get { return comments; } set { comments = value; NotifyPropertyChanged(nameof(Comments)); } }
        /// <summary>
        /// The blob colours being picked on the image for the current colony class.
        /// </summary>
        public string BlobColors { get { return blobColors; } set { blobColors = value; NotifyPropertyChanged(nameof(BlobColors)); } }
        /// <summary>
        /// True while the plate shown is a stored image counted again.
        /// </summary>
        public bool IsReprocessed { get { return isReprocessed; } set { isReprocessed = value; NotifyPropertyChanged(nameof(IsReprocessed)); } }

        public double? CurrentDilutionFactor
        {
            get { return CurrentMethod?.dilutionFactor; }
            set { CurrentMethod.dilutionFactor = value; NotifyPropertyChanged(nameof(CurrentDilutionFactor)); }
        }

        public double? CurrentInoculatedVolume
        {
            get { return CurrentMethod?.inoculatedVolume; }
            set { CurrentMethod.inoculatedVolume = value; NotifyPropertyChanged(nameof(CurrentInoculatedVolume)); }
        }

        /// <summary>
        /// The inoculation (spiral) mode of the current method; setting it reads the mode's volumes.
        /// </summary>
        public int CurrentInoculationMode
        {
            get { return (int)CurrentMethod.spiralMode.id; }
            set
            {
                CurrentMethod.spiralMode = new SpiralMode { id = value };
                new MethodFiller_Storage(CurrentMethod.Id).GetInfoForCurrentSpiralMode(CurrentMethod, Storage);
                NotifyPropertyChanged(nameof(CurrentInoculationMode));
            }
        }

        public int CurrentResultGroupId
        {
            get { return (int)CurrentMethod.resultsGroup.id; }
            set
            {
                ResultsGroup group = ExistingResultGroups.FirstOrDefault(g => g.id == value);
                if (group == null)
                    return;
                CurrentMethod.resultsGroup = group;
                NotifyPropertyChanged(nameof(CurrentResultGroupId));
            }
        }

        #region Colony class of the method

        public int ColonyClassId
        {
            get { return CurrentColony?.id ?? -1; }
            set
            {
                Colony colony = CurrentMethodColonies.FirstOrDefault(c => c.id == value);
                if (colony != null && colony != CurrentColony)
                {
                    CurrentColony = colony;
                    NotifyPropertyChanged(nameof(ColonyClassId));
                    NotifyPropertyChanged(nameof(ColonyClassName));
                    NotifyPropertyChanged(nameof(ColonyClassMarkColor));
                }
            }
        }

        public string ColonyClassName
        {
            get { return CurrentColony?.name; }
            set { CurrentColony.name = value; NotifyPropertyChanged(nameof(ColonyClassName)); }
        }

        public int ColonyClassMarkColor
        {
            get { return (int)(CurrentColony?.MarkColor ?? 0); }
            set { CurrentColony.MarkColor = value; NotifyPropertyChanged(nameof(ColonyClassMarkColor)); }
        }

        /// <summary>
        /// Adds a colony class to the current method and makes it the current one.
        /// </summary>
        public void AddColony(Colony colony)
        {
            colony.IdxCountResult = CurrentMethodColonies.Count;
            CurrentMethodColonies.Add(colony);
            CurrentColony = colony;
            NotifyPropertyChanged(nameof(CurrentMethodColonies));
        }

        /// <summary>
        /// Removes the current colony class; the first remaining one becomes current.
        /// </summary>
        public void DeleteCurrentColonyClass()
        {
            CurrentMethodColonies.Remove(CurrentColony);
            for (int i = 0; i < CurrentMethodColonies.Count; i++)
                CurrentMethodColonies[i].IdxCountResult = i;
            CurrentColony = CurrentMethodColonies.FirstOrDefault();
            NotifyPropertyChanged(nameof(CurrentMethodColonies));
        }

        #endregion

        #region Lists of the settings store

        /// <summary>
        /// The active methods, with their colony classes.
        /// </summary>
        public List<Method> ExistingCountSettings
        {
            get
            {
                var methods = new List<Method>();
                foreach (DataRow row in Storage.getDataTable("SELECT Id FROM CountSettings WHERE DiscardedTime IS NULL ORDER BY Name;").Rows)
                {
                    var filler = new MethodFiller_Storage(System.Convert.ToInt32(row["Id"]));
                    Method method = filler.fillMethod(Storage);
                    method.colonyClassSettings = filler.fillColonies(method, Storage);
                    methods.Add(method);
                }
                return methods;
            }
        }

        List<ResultsGroup> existingResultGroups;
        public List<ResultsGroup> ExistingResultGroups
        {
            get
            {
                if (existingResultGroups == null)
                    UpdateResultsGroup();
                return existingResultGroups;
            }
        }

        /// <summary>
        /// Reads the active results groups again.
        /// </summary>
        public void UpdateResultsGroup()
        {
            existingResultGroups = Storage.getDataTable("SELECT * FROM ResultsGroup WHERE DiscardedTime IS NULL ORDER BY Id;").AsEnumerable()
                .Select(r => new ResultsGroup { id = r.Field<long>("Id"), name = r.Field<string>("Name"), text = r["Text"] as string }).ToList();
            NotifyPropertyChanged(nameof(ExistingResultGroups));
        }

        public List<SpiralMode> ExistingSpiralMode
        {
            get
            {
                return Storage.getDataTable("SELECT * FROM SpiralMode ORDER BY Id;").AsEnumerable().Select(r => new SpiralMode
                {
                    id = r.Field<long>("Id"), name = r.Field<string>("Name"), comments = r["Comments"] as string,
                    volume1 = r.Field<double?>("Volume1"), volume2 = r.Field<double?>("Volume2"), volume3 = r.Field<double?>("Volume3"),
                    volume4 = r.Field<double?>("Volume4"), volume5 = r.Field<double?>("Volume5"), volume6 = r.Field<double?>("Volume6"),
                    LimCount = r.Field<long?>("LimCount"),
                }).ToList();
            }
        }

        public DataTable ExistingCountModes { get { return Storage.getDataTable("SELECT * FROM CountMode ORDER BY Id;"); } }

        /// <summary>
        /// The oldest active method that is not protected (a template or a verification method),
        /// or the oldest protected one when only those are left: the one chosen at the start and
        /// when the current one goes.
        /// </summary>
        public string DefaultMethodName { get { return Storage.getString("SELECT Name FROM CountSettings WHERE DiscardedTime IS NULL ORDER BY Name IN (SELECT Name FROM ProtectedMethods), Id LIMIT 1;"); } }

        public bool checkIfProtectedMethod(string name)
        {
            return Storage.getString("SELECT count(*) FROM ProtectedMethods WHERE Name=@Name;", new Dictionary<string, string> { { "@Name", name ?? string.Empty } }) != "0";
        }

        public string StoredMethodName(int id)
        {
            return Storage.getString("SELECT Name FROM CountSettings WHERE Id=@Id;", new Dictionary<string, string> { { "@Id", id.ToString() } });
        }

        /// <summary>
        /// The name with the next number that no active method has, e.g. "TEMPLATE_Sharp1".
        /// </summary>
        public string FreeMethodName(string name)
        {
            do
                name = FlashGrow20.FileTools.SufixIncrement(name);
            while (MethodNameRefusal(name, -1) != null);
            return name;
        }

        /// <summary>
        /// Why the method stored with this Id can not be saved under this name, or null: the name
        /// is empty, protected, or another active method's.
        /// </summary>
        public string MethodNameRefusal(string name, int id)
        {
            if (string.IsNullOrWhiteSpace(name))
                return NewAppFG2.Properties.Resources.MethodName + "?";
            if (checkIfProtectedMethod(name) && StoredMethodName(id) != name)
                return NewAppFG2.Properties.Resources.NewMethodIsNotAllowedToChange + " " + name;
            string other = Storage.getString("SELECT count(*) FROM CountSettings WHERE Name=@Name AND Id<>@Id AND DiscardedTime IS NULL;",
                new Dictionary<string, string> { { "@Name", name }, { "@Id", id.ToString() } });
            return other == "0" ? null : "(" + name + ") " + NewAppFG2.Properties.Resources.MethodNameAlreadyExists;
        }

        /// <summary>
        /// True when the current method differs from its stored copy.
        /// </summary>
        public bool ThereAreActiveChanges
        {
            get
            {
                Method stored = new MethodFiller_Storage(CurrentMethod.Id).fillMethod(Storage);
                return stored == null || stored.CompareTo(CurrentMethod) != 0;
            }
        }

        #endregion

        /// <summary>
        /// Makes the active method with this Id, with its colony classes, the current one.
        /// </summary>
        public void SetCurrentMethodById(int id)
        {
            Load(new MethodFiller_Storage(id));
        }

        public void SetCurrentMethodByName(string name)
        {
            Load(new MethodFiller_Storage(Storage, name));
        }

        void Load(MethodFiller_Storage filler)
        {
            Method method = filler.fillMethod(Storage);
            if (method == null)
                return;
            method.colonyClassSettings = filler.fillColonies(method, Storage) ?? new ColonyClassSettings { Colonies = new List<Colony>() };
            CurrentMethod = method;
            CurrentColony = method.colonyClassSettings.Colonies.FirstOrDefault();
            NotifyPropertyChanged(nameof(CurrentMethodColonies));
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
