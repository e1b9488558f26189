/*
 * Holds one worksheet being edited. Its DataSet has a "worksheet" table with one row per plate and
 * an "ExtendedWorksheet" table that keeps versioned history rows for those plates. Choosing a
 * Method fills the parameter properties from count-settings lookups, which are loaded from Storage
 * on first use and then cached. AddRecord, DeleteRecord and OverwriteRecord change both tables
 * together and set HasChanges, which raises PropertyChanged for data binding. Worksheets are read
 * from storage or from a file, where the extended table is rebuilt from the plain one, and are
 * written back through WorksheetWriter. Storage must be set before any member that queries it.
 */
using FlashGrow20;
using FlashGrow20.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace NewAppFG2
{
    /// <summary>
    /// Estructura para almacenar los datos del worksheet que puede ser añadidos a un
    /// extendedworksheet
    /// </summary>
    [System.ComponentModel.TypeDescriptionProvider(typeof(PropertyChangedDescriptionProvider))]
    public class WorksheetContext : INotifyPropertyChanged
    {
        #region Variables

        /// <summary>
        /// User id written into CreatedBy and DiscardedBy of extended rows; UserId reads and writes
        /// it with no notification.
        /// </summary>
        int user;
        /// <summary>
        /// Backing field for HasChanges; only that property's setter raises a notification for it.
        /// </summary>
        bool hasChanges;
        /// <summary>
        /// Text backing fields for the method parameters; they stay strings because both tables
        /// store these parameters in string columns.
        /// </summary>
        string method;
        string inoculationMode;
        string inoculatedVolumen;
        string dilutionFactor;
        string resultGroup;
        string thrToBackground;
        string absMinDiameter;
        /// <summary>
        /// Backend for every query in this class; it stays null until the constructor or the
        /// Storage setter assigns it.
        /// </summary>
        private IStorage _storage;
        /// <summary>
        /// Built on first read of Worksheet, or replaced by a load. DeleteRecord, OverwriteRecord
        /// and writeToFile read this field directly, so they need it to exist already.
        /// </summary>
        private DataSet worksheet;
        public int UserId
        {
            get { return this.user; }
            set { user = value; }
        }
        private string _plateId;
        private string _plateDiameter = String.Empty;
        private string _worksheetName;
        private bool _addInputValues;
        /// <summary>
        /// Smallest MinDiameter of the selected method, as read from storage; editing
        /// AbsMinDiameter does not change it.
        /// </summary>
        double minValueForAbsMinDiameterDouble;
        /// <summary>
        /// Cached lookup tables, each filled on first read of its property.
        /// </summary>
        private DataTable _existingMethods;
        private DataTable _existingResultsGroup;
        private DataTable _existingInoculationMode;
        #endregion

        #region constructor

        /// <summary>
        /// Leaves Storage null; set Storage before using WorksheetName, Method or any of the
        /// Existing tables.
        /// </summary>
        public WorksheetContext() { }

        /// <summary>
        /// Chains to the parameterless constructor, then stores the backend for later queries.
        /// </summary>
        public WorksheetContext(FlashGrow20.Data.IStorage storage) :
            this() 
        {
            Storage = storage;
        }

        #endregion constructor

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; when nothing is subscribed it does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if(this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The setter notifies only on an actual change, so the repeated true assignments in the
        /// record methods raise a single notification.
        /// </summary>
        public bool HasChanges
        {
            set
            {
                if (hasChanges != value)
                {
                    hasChanges = value;
                    NotifyPropertyChanged("HasChanges");
                }
            }
            get
            {
                return hasChanges;
            }
        }

        /// <summary>
        /// Replacing the backend does not reset the cached Existing tables, so they still hold data
        /// from the previous backend.
        /// </summary>
        public FlashGrow20.Data.IStorage Storage
        {
            get { return _storage; }
            set { _storage = value; }
        }
        /// <summary>
        /// The getter creates an empty two-table DataSet when none exists, so callers always get a
        /// usable set.
        /// </summary>
        public DataSet Worksheet
        {
            get
            {
                if (worksheet == null) { initDataSet(); }
                return worksheet;
            }
            set { worksheet = value; NotifyPropertyChanged("WorkSheet"); }
        }

        /// <summary>
        /// New plate id used by AddRecord, and the replacement id that OverwriteRecord writes; it
        /// raises no notification.
        /// </summary>
        public string PlateId
        {
            get { return _plateId; }
            set { _plateId = value; }
        }

        /// <summary>
        /// Assigned by the WorksheetName setter, either from the stored worksheet with that name or
        /// from the next free id.
        /// </summary>
        public int WorksheetId
        {
            get;set;
        }

        /// <summary>
        /// The setter resolves the id as well as the name. For example, if storage returns "12" for
        /// the name, WorksheetId becomes 12. A blank name or no match takes
        /// Storage.getNextId("Worksheets"), and this includes the null set by Clear.
        /// </summary>
        public string WorksheetName
        {
            get { return _worksheetName; }
            set
            {
                _worksheetName = value;
                string id = null;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Single quotes are doubled so that a name containing an apostrophe still
                    // matches inside the SQL literal.
                    id = Storage.getString("Select Id from Worksheets where name='" + value.Replace("'","''") + "';");
                }
                if(!string.IsNullOrWhiteSpace(id))
                {
                    WorksheetId = int.Parse(id);
                } else
                {
                    WorksheetId = Storage.getNextId("Worksheets");
                }
                NotifyPropertyChanged("WorksheetName");
            }
        }

        /// <summary>
        /// A non-null method copies that method's stored parameters into the other properties. Null
        /// only clears the name and leaves the parameters as they were.
        /// </summary>
        public string Method
        {
            get { return method; }
            set {
                method = value;
                if (value != null)
                {
                    UpdateInputValuesAsInCurrentMethod();
                }
            }
        }

        /// <summary>
        /// Decides whether AddRecord and OverwriteRecord write the parameter columns. When false,
        /// AddRecord leaves them DBNull and OverwriteRecord clears them to DBNull.
        /// </summary>
        public bool AddInputValues
        {
            get { return _addInputValues; }
            set { _addInputValues = value;  NotifyPropertyChanged("AddInputValues"); }
        }

        public string InoculationMode
        {
            get { return inoculationMode; }
            set { inoculationMode = value; NotifyPropertyChanged("InoculationMode"); }
        }

        public string InoculatedVolume
        {
            get { return inoculatedVolumen; }
            set { inoculatedVolumen = value; NotifyPropertyChanged("InoculatedVolume"); }
        }

        public string PlateDiameter
        {
            get { return _plateDiameter; }
            set { _plateDiameter = value; NotifyPropertyChanged("PlateDiameter"); }
        }
        public string DilutionFactor
        {
            get { return dilutionFactor; }
            set { dilutionFactor = value; NotifyPropertyChanged("DilutionFactor"); }
        }

        public string ResultGroup
        {
            get { return resultGroup; }
            set { resultGroup = value; NotifyPropertyChanged("ResultGroup"); }
        }

        /// <summary>
        /// Notifies for both the text and the integer view, so bindings to either one refresh.
        /// </summary>
        public string ThrToBackground
        {
            get { return thrToBackground; }
            set
            {
                thrToBackground = value; NotifyPropertyChanged("ThrToBackground");
                NotifyPropertyChanged("ThrToBackgroundInt");
            }
        }

        /// <summary>
        /// A blank value is first stored back as "0", which raises notifications, and is then
        /// parsed as Int32. Text that is not an integer, such as "12.5", makes Int32.Parse throw.
        /// </summary>
        public int ThrToBackgroundInt
        {
            get {
                if (string.IsNullOrWhiteSpace(ThrToBackground)) ThrToBackground = "0";
                return Int32.Parse(ThrToBackground);
            }
            // Stores the integer's text, which goes through the ThrToBackground setter and its
            // notifications.
            set { ThrToBackground = value.ToString(); } }

        /// <summary>
        /// Notifies for both the text and the double view, so bindings to either one refresh.
        /// </summary>
        public string AbsMinDiameter
        {
            get { return absMinDiameter; }
            set { absMinDiameter = value; NotifyPropertyChanged("AbsMinDiameter");
                NotifyPropertyChanged("AbsMinDiameterDouble");
            }
        }

        /// <summary>
        /// Lower bound taken from the selected method; this class only stores it and notifies about
        /// it.
        /// </summary>
        public double MinValueForAbsMinDiameterDouble
        {
            get { return minValueForAbsMinDiameterDouble; }
            set { minValueForAbsMinDiameterDouble = value; NotifyPropertyChanged("MinValueForAbsMinDiameterDouble"); }
        }

        /// <summary>
        /// A blank value is stored back as "0.0" before parsing. Double.Parse and ToString both use
        /// the current culture, so the text round-trips within one culture.
        /// </summary>
        public double AbsMinDiameterDouble
        {
            get
            {
                if (string.IsNullOrWhiteSpace(AbsMinDiameter)) AbsMinDiameter = "0.0";
                return Double.Parse(AbsMinDiameter);
            }
            set { AbsMinDiameter = value.ToString(); }
        }

        //Tabla con los datos de las placas del worksheet
        public DataTable BasicData { get; set; }

        //Tabla con los datos a utilizar par el recuento.
        public DataTable InputValues { get; set; }

        /// <summary>
        /// Métodos existentes actualmente en la base de datos. Devueldve tanto los creados por el usuario como 
        /// los propios de la aplicación. Se excluyen aquellos que, por ser utilizados por los 
        /// procesos de verificación, están eliminados lógicamente.
        /// </summary>
        public DataTable ExistingMethods {
            // Queries storage once; later reads return the cached table until the setter replaces
            // it.
            get {
                if (_existingMethods == null) { _existingMethods = GetExistingMethods(); }
                return _existingMethods;
            }
            set {
                _existingMethods = value;
            }
        }

        /// <summary>
        /// Filled once from ResultsGroup rows that are not discarded;
        /// UpdateInputValuesAsInCurrentMethod maps ids to names through it.
        /// </summary>
        public DataTable ExistingResultsGroup {
            get {
                if (_existingResultsGroup == null) { _existingResultsGroup = GetExistingResultsGroup(); }
                return _existingResultsGroup;
            }
            set { _existingResultsGroup = value; }
        }

        /// <summary>
        /// Filled once from all SpiralMode rows; UpdateInputValuesAsInCurrentMethod maps a method's
        /// SpiralMode id to a name through it.
        /// </summary>
        public DataTable ExistingInoculationMode {
            get {
                if (_existingInoculationMode == null) { _existingInoculationMode = GetExisitingInoculationMode(); }
                return _existingInoculationMode;
            }
            set {
                _existingInoculationMode = value;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Actualiza el valor de los campos que contienen los parámetros del Worksheet en función del valor del campo 
        /// method y de lo que contenga la tabla @existingMethods.
        /// </summary>
        public void UpdateInputValuesAsInCurrentMethod()
        {
            // Finds the method row by Name and copies its values. The SpiralMode and ResultsGroup
            // ids become names through the cached lookup tables. Any failure, such as no matching
            // row, is shown in a message box. Properties assigned before the failure keep their
            // new values and later ones keep their old ones.
            try {
                // [0] takes the first row with this name; when none matches it throws
                // IndexOutOfRangeException, which the catch below shows.
                DataRow rMethod = ExistingMethods.Select("Name='" + Method + "'")[0];

                InoculatedVolume = rMethod["InoculatedVolume"].ToString();

                PlateDiameter = rMethod["PlateDiameter"].ToString();
                string spiralMode = rMethod["SpiralMode"].ToString();
                // The method stores a SpiralMode id, but the context keeps the mode's display
                // name.
                InoculationMode = ExistingInoculationMode.Select("Id=" + spiralMode)[0]["Name"].ToString();
                DilutionFactor = rMethod["DilutionFactor"].ToString();
                string idResultsGroup = rMethod["ResultsGroup"].ToString();
                ResultGroup = ExistingResultsGroup.Select("Id=" + idResultsGroup)[0]["Name"].ToString();
                ThrToBackground = rMethod["ThrToBack"].ToString();
                // The minimum diameter is read from storage twice, once as the numeric bound and
                // once as the editable text.
                MinValueForAbsMinDiameterDouble = Double.Parse(GetAbsMinDiameter(rMethod["Name"].ToString()));
                AbsMinDiameter = GetAbsMinDiameter(rMethod["Name"].ToString());
            }
            catch (Exception e) {
                System.Windows.Forms.MessageBox.Show(e.Message,Application.ProductName,MessageBoxButtons.OK,MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Devuelve el mínimo de los MinDiameter del conjunto de parametros de recuento
        /// cuyo nombre en la tabla CountSettings es el valor del parámetro.
        /// </summary>
        /// <param name="Name">Nombre del conjunto de parámetros de recuento.</param>
        private string GetAbsMinDiameter(string Name)
        {
            // Resolves the name to the id of the CountSettings row that is not discarded, then
            // delegates to the id overload. A null name is searched as an empty string, and the
            // returned text must parse as a long.
            long Id = long.Parse(Storage.getString("Select id from CountSettings where Name='" + (Name ?? "").Replace("'", "''") + "' and DiscardedBy is null;"));
            return GetAbsMinDiameter(Id);
        }

        private string GetAbsMinDiameter(long id)
        {
            // The inner join means only colony classes linked to this setting count, and the
            // result is the smallest MinDiameter among them.
            return Storage.getString("Select Min(MinDiameter) from CountSettings join ColonyClassSettings on CountSettings.Id=ColonyClassSettings.CountSettings " +
                                        "Where CountSettings.Id=" + id.ToString() + ";");
        }

        /// <summary>
        /// Devuelve en un DataTable los métodos existentes ya tanto creados por el usuario y como propios de la aplicación.
        /// Se excluyen aquellos que, por ser utilizados por los 
        /// procesos de verificación, están eliminados lógicamente.
        /// </summary>
        /// <returns></returns>
        private DataTable GetExistingMethods()
        {
            // Adds a computed AbsoluteMinDiameter column that starts at 0.0 and leaves out the
            // four verification settings by name.
            DataTable exisitngMethodsTable = Storage.getDataTable("Select *, 0.0 as AbsoluteMinDiameter From CountSettings Where DiscardedTime is null" +
                " and Name not in ('VERIFICATION_ColorsOnWhite','VERIFICATION_ColorsOnBlack','VERIFICATION_WhiteOnBlack','VERIFICATION_BlackOnWhite');");
            foreach (DataRow r in exisitngMethodsTable.Rows) {
                // Runs one extra query per method. The (long) unboxing requires Id to come back as
                // Int64; any other type throws InvalidCastException.
                r["AbsoluteMinDiameter"] = GetAbsMinDiameter((long) r["Id"]);
            }
            return exisitngMethodsTable;
        }

        private DataTable GetExisitingInoculationMode()
        {
            // Every SpiralMode row is loaded, with no discard filter.
            return Storage.getDataTable("Select * From SpiralMode;");
        }

        private DataTable GetExistingResultsGroup()
        {
            // Only result groups that are not discarded are loaded.
            return Storage.getDataTable("Select * From ResultsGroup Where DiscardedTime is null;");
        }
        #endregion

        /// <summary>
        /// Counts live worksheets with this name, using DiscardedTime as the live test. A null name
        /// throws on Replace.
        /// </summary>
        public bool thisWorksheetNameExistsInStorage(string name)
        {
            return Int32.Parse(Storage.getString("Select count(*) from Worksheets where name ='" + name.Replace("'", "''") + "' and DiscardedTime is null;"))>0; 
        }

        /// <summary>
        /// Añade una nueva fila a los DataSet de la estructura que contiene al worksheet con extensión 
        /// y a la que contiene el worksheet.
        /// </summary>
        public void AddRecord()
        {
            // Builds one row for each table from the current properties. The extended row also
            // gets the worksheet id, name, creator and local and UTC creation times, and no
            // previous version.
            try
            {
                string created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff");
                string timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ffff");
                // Reading through the Worksheet property creates the DataSet if needed, so the
                // later direct field access at the Add calls finds it.
                DataRow r = Worksheet.Tables["worksheet"].NewRow();
                DataRow rX = Worksheet.Tables["ExtendedWorksheet"].NewRow();

                r["Plate_Id"] = PlateId;
                rX["Plate_Id"] = PlateId;

                r["Method_Name"] = Method;
                rX["Method_Name"] = Method;

                // When false, the parameter columns of both new rows stay DBNull.
                if (AddInputValues)
                {
                    r["Result_Group"] = ResultGroup;
                    rX["Result_Group"] = ResultGroup;

                    r["Inoculation_Mode"] = InoculationMode;
                    rX["Inoculation_Mode"] = inoculationMode;

                    r["Inoculated_Volume"] = InoculatedVolume;
                    rX["Inoculated_Volume"] = InoculatedVolume;

                    r["Dilution_Factor"] = DilutionFactor;
                    rX["Dilution_Factor"] = DilutionFactor;

                    r["Plate_Diameter"] = PlateDiameter;
                    rX["Plate_Diameter"] = PlateDiameter;

                    if (string.IsNullOrWhiteSpace(ThrToBackground))
                    {
                        r["Th_to_Background"] = DBNull.Value;
                        rX["Th_to_Background"] = DBNull.Value;
                    }
                    else
                    {
                        // The threshold must parse as a double; a FormatException here is not
                        // caught by the ConstraintException handler.
                        r["Th_to_Background"] = Double.Parse(ThrToBackground);
                        rX["Th_to_Background"] = Double.Parse(ThrToBackground);
                    }

                    r["Abs_min_diameter"] = AbsMinDiameter;
                    rX["Abs_min_diameter"] = AbsMinDiameter;
                }

                rX["Id"] = WorksheetId;
                rX["Name"] = WorksheetName;
                rX["CreatedBy"] = user;
                rX["CreatedTime"] = created;
                rX["UTCCreatedTime"] = timestamp;

                rX["PreviousVersion"] = DBNull.Value;

                // The worksheet row is added first. A duplicate or null Plate_Id violates that
                // table's primary key and throws before the extended row is added, so the two
                // tables stay paired.
                worksheet.Tables["worksheet"].Rows.Add(r);
                worksheet.Tables["ExtendedWorksheet"].Rows.Add(rX);
                HasChanges = true;
            }
            catch (ConstraintException e)
            {
                // Only key violations are handled; the message is shown and HasChanges is not set.
                System.Windows.Forms.MessageBox.Show(e.Message,Application.ProductName,MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Elimina las filas de los DataSet correspondientes al worksheet con la información para recuento de la placa
        /// cuyo código de placa es PlateId.
        /// </summary>
        /// <param name="PlateId">Código de la placa.</param>
        public void DeleteRecord(string PlateId)
        {
            // Ahora se eliminan físicamente de la tabla worksheet.       
            string deleted = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff");
            // The plate row is removed from the worksheet table outright. Its live extended row is
            // kept as history and stamped with who discarded it and when.
            string timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ffff");
            // The primary key allows at most one match, and quotes in the plate id are doubled for
            // the filter literal.
            DataRow[] rows = worksheet.Tables["worksheet"].Select(string.Format("Plate_Id = '{0}'", (PlateId ?? "").Replace("'", "''")));
            if (rows.Length != 0)
            {
                worksheet.Tables["worksheet"].Rows.Remove(rows[0]);
                HasChanges = true;
            }

            // En la tabla ExtendedWorksheet se añade DiscardedBy y DiscardedTime
            DataRow[] rowsX = worksheet.Tables["ExtendedWorksheet"].Select(string.Format("Plate_Id = '{0}' AND DiscardedTime is null", (PlateId ?? "").Replace("'", "''")));
            // Only the live version, with no DiscardedTime, is stamped, so earlier discarded
            // versions are left unchanged.
            if (rowsX.Length != 0)
            {
                DataRow rX = rowsX[0];
                rX["DiscardedBy"] = user;
                rX["DiscardedTime"] = deleted;
                rX["UTCDiscardedTime"] = timestamp;
                HasChanges = true;
            }
        }

        /// <summary>
        /// Sobreescribe las filas de los DataSet correspondientes al worksheet 
        /// con los valores correspondientes al método de recuento seleccionado
        /// en la tabla worksheet y añado una nueva fila a la tabla ExtendedWorksheet en la que anoto
        /// en quien ha sido creado y la fecha de creación y además marco la fila que estaba antes
        /// en la tabla ExtendedWorksheet como eliminada.
        /// </summary>
        /// <param name="PlateId"></param>
        public void OverwriteRecord(string PlateId)
        {
            // The PlateId argument names the existing plate, and this.PlateId is the id that
            // replaces it. The worksheet row is updated in place. The live extended row takes the
            // new values and creation stamps, and a copy of its old values is appended as a
            // discarded version. A null argument throws NullReferenceException, which is not
            // caught here.
            try
            {
                string created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff");
                string timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ffff");

                // Se escapan las comillas del plateId anterior para poder usarlo en el Select.
                DataRow[] rows = worksheet.Tables["worksheet"].Select(string.Format("Plate_Id = '{0}'", PlateId.Replace("'", "''")));
                if (rows.Length != 0)
                {
                    DataRow r = rows[0];
                    // Actualizo los datos con los correspondientes a la nueva placa.
                    r["Plate_Id"] = this.PlateId;
                    r["Method_Name"] = Method;
                    if (AddInputValues)
                    {
                        // Blank parameters get defaults that are written back to the properties
                        // and so raise notifications: "" for group and mode, "0" for volume and
                        // dilution, and "80" for plate diameter. These defaults remain in the
                        // properties afterwards.
                        if (string.IsNullOrWhiteSpace(ResultGroup)) {
                            ResultGroup = "";
                        }
                        if (string.IsNullOrWhiteSpace(InoculationMode)) {
                            InoculationMode = "";
                        }

                        if (string.IsNullOrWhiteSpace(InoculatedVolume)) {
                            InoculatedVolume = "0";
                        }

                        if (string.IsNullOrWhiteSpace(DilutionFactor)) {
                            DilutionFactor = "0";
                        }

                        if (string.IsNullOrWhiteSpace(PlateDiameter)) {
                            PlateDiameter = "80";
                        }
                        r["Result_Group"] = ResultGroup;
                        r["Inoculation_Mode"] = InoculationMode;
                        r["Inoculated_Volume"] = InoculatedVolume;
                        r["Dilution_Factor"] = DilutionFactor;
                        if (string.IsNullOrWhiteSpace(ThrToBackground))
                        {
                            r["Th_to_Background"] = DBNull.Value;
                        }
                        else
                        {
                            r["Th_to_Background"] = ThrToBackground;
                        }

                        // Reading AbsMinDiameterDouble stores "0.0" when blank, and the number
                        // then goes into a string column.
                        r["Abs_min_diameter"] = AbsMinDiameterDouble;
                        r["Plate_diameter"] = PlateDiameter;
                    }
                    else
                    {
                        // With input values switched off, the row keeps only plate and method, and
                        // every parameter column is cleared.
                        r["Result_Group"] = DBNull.Value;
                        r["Inoculation_Mode"] = DBNull.Value;
                        r["Inoculated_Volume"] = DBNull.Value;
                        r["Dilution_Factor"] = DBNull.Value;
                        r["Th_to_Background"]= DBNull.Value;
                        r["Abs_min_diameter"] = DBNull.Value;
                        r["Plate_diameter"] = DBNull.Value;
                    }

                    HasChanges = true;
                }

                // Busco la fila en la tabla ExtendedWorksheet.
                DataRow[] rowsX = worksheet.Tables["ExtendedWorksheet"].Select(string.Format("Plate_Id = '{0}' AND DiscardedTime is null", PlateId.Replace("'","''")));
                // Only the live version of the old plate is versioned; if none exists, no history
                // row is added.
                if (rowsX.Length != 0)
                {
                    DataRow rX = rowsX[0];
                    DataRow newDataRow = worksheet.Tables["ExtendedWorksheet"].NewRow();
                    #region copio algunos datos en la nueva fila
                    // The copy keeps the old values and creation stamps. PreviousVersion and the
                    // discard fields are not copied; they are set below.
                    newDataRow["Id"] = rX["Id"];
                    newDataRow["Name"] = rX["Name"];
                    newDataRow["Plate_Id"] = rX["Plate_Id"];
                    newDataRow["Method_Name"] = rX["Method_Name"];
                    newDataRow["Result_Group"] = rX["Result_Group"];
                    newDataRow["Inoculation_Mode"] = rX["Inoculation_Mode"];
                    newDataRow["Inoculated_Volume"] = rX["Inoculated_Volume"];
                    newDataRow["Dilution_Factor"] = rX["Dilution_Factor"];
                    newDataRow["Th_to_Background"] = rX["Th_to_Background"];
                    newDataRow["Abs_min_diameter"] = rX["Abs_min_diameter"];
                    newDataRow["Plate_Diameter"] = rX["Plate_Diameter"];
                    newDataRow["Method_Name"] = rX["Method_Name"];
                    newDataRow["CreatedBy"] = rX["CreatedBy"];
                    newDataRow["CreatedTime"] = rX["CreatedTime"];
                    newDataRow["UTCCreatedTime"] = rX["UTCCreatedTime"];
                    #endregion
                    // cambio algunos datos en la fila existente
                    rX["Plate_Id"] = this.PlateId;
                    rX["Method_Name"] = Method;

                    if (AddInputValues)
                    {
                        rX["Result_Group"] = ResultGroup;
                        rX["Inoculation_Mode"] = InoculationMode;
                        rX["Inoculated_Volume"] = InoculatedVolume;
                        rX["Dilution_Factor"] = DilutionFactor;
                        if (string.IsNullOrWhiteSpace(ThrToBackground))
                        {
                            rX["Th_to_Background"] = DBNull.Value;
                        }
                        else
                        {
                            rX["Th_to_Background"] = ThrToBackground;
                        }

                        rX["Abs_min_diameter"] = AbsMinDiameterDouble;
                        rX["Plate_diameter"] = PlateDiameter;
                    }
                    else
                    {
                        rX["Result_Group"] = DBNull.Value;
                        rX["Inoculation_Mode"] = DBNull.Value;
                        rX["Inoculated_Volume"] = DBNull.Value;
                        rX["Dilution_Factor"] = DBNull.Value;
                        rX["Th_to_Background"] = DBNull.Value;
                        rX["Abs_min_diameter"] = DBNull.Value;
                        rX["Plate_diameter"] = DBNull.Value;
                    }

                    // The live row is re-stamped as created now by the current user. The copy is
                    // stamped as discarded at the same instant, so the old version ends exactly
                    // when the new one begins.
                    rX["CreatedTime"] = created;
                    rX["UTCCreatedTime"] = timestamp;
                    rX["CreatedBy"] = user;
                    newDataRow["DiscardedTime"] = created;
                    newDataRow["UTCDiscardedTime"] = timestamp;
                    newDataRow["DiscardedBy"] = user;

                    // Looks up the storage RowId of the saved live version with the old plate id
                    // and this worksheet id. If the worksheet was never saved, nothing is found
                    // and PreviousVersion stays DBNull.
                    string idprev = Storage.getString(string.Format("Select RowId from worksheets where Plate_Id = '{0}' and Id = {1}" +
                        " and DiscardedBy is null",newDataRow["Plate_Id"].ToString().Replace("'","''"),newDataRow["Id"]));
                        
                    if (!string.IsNullOrWhiteSpace(idprev)) 
                    {                    
                        newDataRow["PreviousVersion"] = Int32.Parse(idprev);
                    }

                    worksheet.Tables["ExtendedWorksheet"].Rows.Add(newDataRow);
                    HasChanges = true;
                }

            }
            catch (ConstraintException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message,Application.ProductName,MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Replaces the current DataSet, then sets the name, and the name setter resolves
        /// WorksheetId from storage.
        /// </summary>
        public void getWorksheetFromStorage(string name)
        {
            Worksheet = FlashGrow20.WorksheetReader.readStorage(Storage, name);
            WorksheetName = name;
        }

        /// <summary>
        /// If the writer throws, HasChanges stays true, because it is cleared only after the write
        /// returns.
        /// </summary>
        public void saveWorksheetToStorage()
        {
            WorksheetWriter.writeToIStorage(Worksheet, Storage);
            HasChanges = false;
        }
        #region Private methods

        /// <summary>
        /// Discards any previous DataSet and starts with empty tables; used by the Worksheet getter
        /// and by Clear.
        /// </summary>
        private void initDataSet()
        {
            this.worksheet = new DataSet("worksheet");
            this.worksheet.Tables.Add(WorksheetContext.getTableWorksheet());
            this.worksheet.Tables.Add(WorksheetContext.getTableExtendedWorksheet());
        }

        /// <summary>
        /// This table has no primary key, so one plate can appear in several versions that differ
        /// by their discard stamps.
        /// </summary>
        public static DataTable getTableExtendedWorksheet()
        {
            DataTable tb = new DataTable("ExtendedWorksheet");
            tb.Columns.Add("Plate_Id", "".GetType());
            tb.Columns.Add("Method_Name", "".GetType());
            tb.Columns.Add("Inoculation_Mode", "".GetType());
            tb.Columns.Add("Inoculated_Volume", "".GetType());
            tb.Columns.Add("Dilution_Factor", "".GetType());
            tb.Columns.Add("Result_Group", "".GetType());
            tb.Columns.Add("Th_to_Background", "".GetType());
            tb.Columns.Add("Abs_min_diameter", "".GetType());
            tb.Columns.Add("Plate_Diameter","".GetType());
            tb.Columns.Add("Id", Type.GetType("System.Int32"));
            tb.Columns.Add("Name", String.Empty.GetType());
            tb.Columns.Add("CreatedBy", Type.GetType("System.Int32"));
            tb.Columns.Add("CreatedTime", DateTime.Now.GetType());
            tb.Columns.Add("UTCCreatedTime", DateTime.Now.GetType());
            tb.Columns.Add("DiscardedTime", DateTime.Now.GetType());
            tb.Columns.Add("UTCDiscardedTime", DateTime.Now.GetType());
            tb.Columns.Add("DiscardedBy", Type.GetType("System.Int32"));
            tb.Columns.Add("PreviousVersion", Type.GetType("System.Int32"));

            return tb;
        }

        /// <summary>
        /// The primary key on Plate_Id keeps each plate to at most one row and rejects a null plate
        /// id.
        /// </summary>
        public static DataTable getTableWorksheet()
        {
            DataTable tb = new DataTable("worksheet");
            tb.Columns.Add("Plate_Id", "".GetType());
            tb.PrimaryKey = new DataColumn[] { tb.Columns["Plate_Id"] };
            tb.Columns.Add("Method_Name", "".GetType());
            tb.Columns.Add("Inoculation_Mode", "".GetType());
            tb.Columns.Add("Inoculated_Volume", "".GetType());
            tb.Columns.Add("Dilution_Factor", "".GetType());
            tb.Columns.Add("Result_Group", "".GetType());
            tb.Columns.Add("Th_to_Background", "".GetType());
            tb.Columns.Add("Abs_min_diameter", "".GetType());
            tb.Columns.Add("Plate_Diameter", "".GetType());
            return tb;
        }

        #endregion
        #region Worksheets Read - Write

        /// <summary>
        /// Unlike getWorksheetFromStorage, it returns the set without making it the current
        /// Worksheet, but it still sets WorksheetName and therefore WorksheetId.
        /// </summary>
        public DataSet getWorksheetFromDataBase(string name)
        {
            DataSet wks = FlashGrow20.WorksheetReader.readStorage(this.Storage, name);
            this.WorksheetName = name;

            return wks;
        }

        /// <summary>
        /// Lee el worksheet de un fichero y genera la tabla ExtendedWorksheet
        /// a partir de la tabla worksheet leída.
        /// </summary>
        /// <param name="XMLPath">Ruta del fichero.</param>
        /// <returns>Conjunto de datos con el worksheet.</returns>
        public DataSet getWorksheetFromFile(string XMLPath)
        {
            // The set read from the file becomes the current Worksheet. Any ExtendedWorksheet
            // table it contained is dropped and rebuilt from a copy of the worksheet table, with
            // bookkeeping columns added. A null from the reader returns null and leaves Worksheet
            // unchanged. Any exception, including one from storage, becomes an
            // ApplicationException with the malformed-file message.
            DataSet wks = null;
            try
            {
                wks = FlashGrow20.WorksheetReader.readFile(XMLPath);
                if (wks == null)
                {
                    return null;
                }

                string created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff");
                string timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ffff");

                // wks and Worksheet are now the same object, so the removal below also changes
                // wks.
                this.Worksheet = wks;

                if (this.Worksheet.Tables.Contains("ExtendedWorksheet"))
                {
                    this.Worksheet.Tables.Remove(this.Worksheet.Tables["ExtendedWorksheet"]);
                }

                if (wks.Tables.Contains("worksheet"))
                {
                    DataTable extw = wks.Tables["worksheet"].Copy();
                    extw.TableName = "ExtendedWorksheet";
                    this.Storage.getNextId("Worksheets");
                    // These are ordinary columns. Every row gets the same values below, and they
                    // can still be assigned row by row afterwards.
                    int nextId = Storage.getNextId("Worksheets");
                    DataColumn id = new DataColumn("Id", Type.GetType("System.Int32"));
                    extw.Columns.Add(id);
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(XMLPath);
                    DataColumn name = new DataColumn("Name", String.Empty.GetType());
                    extw.Columns.Add(name);
                    DataColumn createdBy = new DataColumn("CreatedBy", Type.GetType("System.Int32"));
                    extw.Columns.Add(createdBy);
                    DataColumn createdTime = new DataColumn("CreatedTime", DateTime.Now.GetType());
                    extw.Columns.Add(createdTime);
                    DataColumn utcCreatedTime = new DataColumn("UTCCreatedTime", DateTime.Now.GetType());
                    extw.Columns.Add(utcCreatedTime);
                    extw.Columns.Add("DiscardedTime", DateTime.Now.GetType());
                    extw.Columns.Add("UTCDiscardedTime", DateTime.Now.GetType());
                    extw.Columns.Add("DiscardedBy", Type.GetType("System.Int32"));

                    DataColumn PreviousVersion = new DataColumn("PreviousVersion", Type.GetType("System.Int32"));
                    extw.Columns.Add(PreviousVersion);
                    foreach (DataRow row in extw.Rows)
                    {
                        row["Id"] = nextId;
                        row["Name"] = fileName;
                        row["CreatedBy"] = user;
                        row["CreatedTime"] = created;
                        row["UTCCreatedTime"] = timestamp;
                    }

                    wks.Tables.Add(extw);
                    // The name setter then sets WorksheetId by looking up this name in storage,
                    // separately from the Id already written into the rows.
                    this.WorksheetName = System.IO.Path.GetFileNameWithoutExtension(XMLPath);
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(NewAppFG2.Properties.Resources.MalformedFileMessageExeption);
            }

            return wks;
        }

        /// <summary>
        /// Copies the extended table under the storage table name "Worksheets" and hands it to
        /// setTable. A missing or empty extended table returns false with no message. Only the
        /// first row's Name is checked for uniqueness.
        /// </summary>
        public bool SaveWorksheetToDataBase()
        {
            bool success = false;
            if (Worksheet.Tables.Contains("ExtendedWorksheet") && Worksheet.Tables["ExtendedWorksheet"].Rows.Count > 0)
            {
                DataTable dt = Worksheet.Tables["ExtendedWorksheet"].Copy();
                dt.TableName = "Worksheets";
                if (this.CheckNameIsUnique(dt.Rows[0].Field<string>("Name")))
                {
                    Storage.setTable(dt);
                    success = true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(NewAppFG2.Properties.Resources.WorksheetNameAlreadyExists, "SphereFlash®. Import Worksheet to database.");
                }
            }
            return success;
        }

        /// <summary>
        /// Only PlateId and ResultGroup are cleared; Method and the other parameters keep their
        /// values. Setting a null name still calls Storage.getNextId, so Storage is required.
        /// HasChanges is reset last so the cleared state reports no pending changes.
        /// </summary>
        public void Clear()
        {
            this.PlateId = null;
            this.ResultGroup = null;
            this.initDataSet();
            this.WorksheetName = null;
            this.HasChanges = false;
        }

        #endregion
        #region Private methods
        /// <summary>
        /// A blank count counts as unique, and otherwise the name is unique only when no live row,
        /// tested by DiscardedBy, uses it.
        /// </summary>
        private bool CheckNameIsUnique(string name)
        {
            string exist = Storage.getString("Select count(*) from Worksheets where name ='" + name.Replace("'", "''") + "' and DiscardedBy is null;");
            if (string.IsNullOrWhiteSpace(exist)) { return true; }
            return Int32.Parse(exist)==0;
        }
        #endregion
        #region writeToFile
        /// <summary>
        /// Escribe en el fichero path el worksheet cargado en el contexto.
        /// </summary>
        /// <param name="path">Camino a la ubicación del fichero.</param>
        public void writeToFile(string path)
        {
            // Returns silently when no DataSet or worksheet table exists; it reads the field, so
            // it does not create an empty set.
            if (this.worksheet == null || !this.worksheet.Tables.Contains("worksheet")) return;

            SaveFileDialog odlg = new SaveFileDialog();
            // The path only pre-fills the dialog. The file the user picks decides the format, and
            // cancelling writes nothing.
            if (!string.IsNullOrWhiteSpace(path)) { odlg.FileName = path; }
            odlg.AddExtension = true;
            odlg.CheckPathExists = true;
            odlg.DefaultExt = ".XLSX";
            odlg.Filter = NewAppFG2.Properties.Resources.Excel + " (*.xlsx)|*.xlsx|XML files (*.xml)|*.xml|CSV (*.csv)|*.csv";
            if (odlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = odlg.FileName;
                // ".xls" is also written by the XLSX writer, and any other extension throws
                // NotSupportedException after the dialog closes.
                switch (Path.GetExtension(path).ToLower())
                {
                    case ".xls":
                    case ".xlsx":
                        WorksheetWriter.writeToXLSX(this.worksheet, path);
                        break;
                    case ".xml":
                        WorksheetWriter.writeToFileXML(this.worksheet, path);
                        break;
                    case ".csv":
                        WorksheetWriter.writeToFileCSV(this.worksheet, path);
                        break;
                    default:
                        throw new NotSupportedException(Path.GetExtension(path));
                }
            }
        }
        #endregion
    }
}
