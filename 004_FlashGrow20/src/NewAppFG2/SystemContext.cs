using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// The active row of the System table: password rules, separators, export folders and screen
    /// resolution. Each save writes a new row; the caller discards the old one.
    /// </summary>
    [System.ComponentModel.TypeDescriptionProvider(typeof(PropertyChangedDescriptionProvider))]
    public class SystemContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These defaults match what getFromStorage uses for NULL columns: 30 days, images
        /// included, and the system separators in use.
        /// </summary>
        int daysToLapsePwd = 30;
        bool exportResults, includeImages = true, admitOnlyStrongPasswords, forceChangePassword, forceNewCalibration;
        bool useSystemDecimalSeparator = true, useSystemListSeparator = true;
        string exportResultsFolder, remoteInputFolder, decimalSeparator = ".", listSeparator = ";";
        double screenPpi;

        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; } = "System";
        /// <summary>
        /// Set by any real change made through Set, and cleared at the end of a load.
        /// </summary>
        public bool ThereAreActiveChanges { get; set; }

        public int DaysToLapsePwd { get { return daysToLapsePwd; } set { Set(ref daysToLapsePwd, value); } }
        public bool ExportResults { get { return exportResults; } set { Set(ref exportResults, value); } }
        public bool IncludeImages { get { return includeImages; } set { Set(ref includeImages, value); } }
        public bool AdmitOnlyStrongPasswords { get { return admitOnlyStrongPasswords; } set { Set(ref admitOnlyStrongPasswords, value); } }
        public bool ForceChangePassword { get { return forceChangePassword; } set { Set(ref forceChangePassword, value); } }
        public bool ForceNewCalibration { get { return forceNewCalibration; } set { Set(ref forceNewCalibration, value); } }
        public bool UseSystemDecimalSeparator { get { return useSystemDecimalSeparator; } set { Set(ref useSystemDecimalSeparator, value); } }
        public bool UseSystemListSeparator { get { return useSystemListSeparator; } set { Set(ref useSystemListSeparator, value); } }
        public string ExportResultsFolder { get { return exportResultsFolder; } set { Set(ref exportResultsFolder, value); } }
        public string RemoteInputFolder { get { return remoteInputFolder; } set { Set(ref remoteInputFolder, value); } }
        public string DecimalSeparator { get { return decimalSeparator; } set { Set(ref decimalSeparator, value); } }
        public string ListSeparator { get { return listSeparator; } set { Set(ref listSeparator, value); } }
        public double ScreenPpi { get { return screenPpi; } set { Set(ref screenPpi, value); } }

        /// <summary>
        /// Loads the System row with this Id, whether or not it is discarded.
        /// </summary>
        public void getFromStorage(IStorage storage, int id)
        {
            DataTable t = storage.getDataTable("SELECT * FROM System WHERE Id=@Id;", new Dictionary<string, string> { { "@Id", id.ToString() } });
            // An unknown Id leaves every value, Id included, as it was.
            if (t.Rows.Count == 0)
                return;
            DataRow r = t.Rows[0];
            // The values are assigned through the properties, so each one raises PropertyChanged
            // and sets ThereAreActiveChanges. That is why the flag is reset at the end.
            Id = id;
            Name = r["Name"].ToString();
            DaysToLapsePwd = r["DaysToLapsePwd"] == DBNull.Value ? 30 : Convert.ToInt32(r["DaysToLapsePwd"]);
            ExportResults = Flag(r["ExportResults"]);
            // A NULL here counts as true. For the other flags, Flag reads NULL as false.
            IncludeImages = r["IncludeImages"] == DBNull.Value || Flag(r["IncludeImages"]);
            AdmitOnlyStrongPasswords = Flag(r["AdmitOnlyStrongPasswords"]);
            ForceChangePassword = Flag(r["ForceChangePassword"]);
            ForceNewCalibration = Flag(r["ForceNewCalibration"]);
            UseSystemDecimalSeparator = r["UseSystemDecimalSep"] == DBNull.Value || Flag(r["UseSystemDecimalSep"]);
            UseSystemListSeparator = r["UseSystemListSep"] == DBNull.Value || Flag(r["UseSystemListSep"]);
            // A NULL folder column reads as null.
            ExportResultsFolder = r["ExportResultsFolder"] as string;
            RemoteInputFolder = r["RemoteInputFolder"] as string;
            // A NULL separator falls back to the default. An empty one stays empty, and
            // setLanguage then keeps the system separator.
            DecimalSeparator = r["CharDecimalSeparator"] as string ?? ".";
            ListSeparator = r["CharListSeparator"] as string ?? ";";
            // A NULL ppi reads as 0.
            ScreenPpi = r["ScreenPpi"] == DBNull.Value ? 0 : Convert.ToDouble(r["ScreenPpi"]);
            ThereAreActiveChanges = false;
        }

        /// <summary>
        /// Writes the values as a new System row that points to the current one, which it becomes, and
        /// returns its Id.
        /// </summary>
        public int SaveNew(IStorage storage)
        {
            // The new row's Id is taken before the insert. The current Id goes into
            // PreviousVersion.
            int newId = storage.getNextId("System");
            DateTime now = DateTime.Now;
            // ScreenPpi is written in the invariant culture, so a custom decimal separator never
            // reaches the stored number. For example, 96.5 is stored as "96.5" even when the
            // separator is ",".
            storage.ExecuteNonQuery("INSERT INTO System (Id,Name,ScreenPpi,ForceChangePassword,AdmitOnlyStrongPasswords,ForceNewCalibration,CreatedTime,CreatedBy,PreviousVersion,UTCCreatedTime," +
                "UseSystemListSep,CharListSeparator,UseSystemDecimalSep,CharDecimalSeparator,ExportResults,ExportResultsFolder,RemoteInputFolder,DaysToLapsePwd,IncludeImages) " +
                "VALUES (@Id,@Name,@ScreenPpi,@ForceChangePassword,@AdmitOnlyStrongPasswords,@ForceNewCalibration,@CreatedTime,@CreatedBy,@PreviousVersion,@UTCCreatedTime," +
                "@UseSystemListSep,@CharListSeparator,@UseSystemDecimalSep,@CharDecimalSeparator,@ExportResults,@ExportResultsFolder,@RemoteInputFolder,@DaysToLapsePwd,@IncludeImages);",
                new Dictionary<string, string> {
                    { "@Id", newId.ToString() }, { "@Name", Name }, { "@ScreenPpi", ScreenPpi.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                    { "@ForceChangePassword", Bit(ForceChangePassword) }, { "@AdmitOnlyStrongPasswords", Bit(AdmitOnlyStrongPasswords) }, { "@ForceNewCalibration", Bit(ForceNewCalibration) },
                    { "@CreatedTime", now.ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@CreatedBy", UserId.ToString() }, { "@PreviousVersion", Id.ToString() },
                    { "@UTCCreatedTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") },
                    { "@UseSystemListSep", Bit(UseSystemListSeparator) }, { "@CharListSeparator", ListSeparator }, { "@UseSystemDecimalSep", Bit(UseSystemDecimalSeparator) },
                    { "@CharDecimalSeparator", DecimalSeparator }, { "@ExportResults", Bit(ExportResults) }, { "@ExportResultsFolder", ExportResultsFolder },
                    { "@RemoteInputFolder", RemoteInputFolder }, { "@DaysToLapsePwd", DaysToLapsePwd.ToString() }, { "@IncludeImages", Bit(IncludeImages) } }, true);
            // After the save, Id names the new row, so the next SaveNew points PreviousVersion at
            // it.
            Id = newId;
            return newId;
        }

        internal static bool Flag(object value)
        {
            if (value == null || value == DBNull.Value)
                return false;
            if (value is bool b)
                return b;
            string s = value.ToString();
            // Only a bool true, "1" or "true" in any case counts as true. NULL, "0", "yes" and
            // anything else read as false.
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Booleans are written as "1" or "0", which Flag reads back.
        /// </summary>
        internal static string Bit(bool value) { return value ? "1" : "0"; }

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // An equal value raises no event and leaves ThereAreActiveChanges as it is.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            // The flag is set before the event, so handlers already see that there are changes.
            ThereAreActiveChanges = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
