/*
 * Builds the audit trail of environment configuration versions. UpdateHistory runs one query that
 * joins each Environment version to its previous version (Father), its next version (Son) and the
 * System rows of both. Each setting is flattened into a current column and a Father column, and
 * the result is cached in environmentHistory. RefreshDataGrid loads that cache on first use.
 * FillEnvironmentEvents then turns each version into rows: a creation event for a first version,
 * one Changed Property row per differing setting, and a discard event for a discarded version with
 * no successor. All of these are filtered by the day window from the base class. Failures are
 * shown in a MessageBox, and a failed refresh returns null.
 */
using FlashGrow20.Data;
using NewAppFG2.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace FlashGrow20.AuditTrail
{
    /// <summary>
    /// Class that generates the AuditTrail of the enviroment
    /// </summary>
    class AuditTrail_Environment : AuditTrail_Abstract
    {
        #region private attributes 
        /// <summary>
        /// data table that stores the Environment History
        /// </summary>
        DataTable environmentHistory;
        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        public AuditTrail_Environment(IStorage storage)
        {
            base.Storage = storage;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        /// <param name="DateTimeFrom">Start date to filter results</param>
        public AuditTrail_Environment(IStorage storage, DateTime DateTimeFrom)
        {
            base.Storage = storage;
            // The base setter keeps only the date part of DateTimeFrom.
            base.dtFrom = DateTimeFrom;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        /// <param name="DateTimeFrom">Start date to filter results</param>
        /// <param name="DateTimeTo">End date to filter results</param>
        public AuditTrail_Environment(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo)
        {
            base.Storage = storage;
            base.dtFrom = DateTimeFrom;
            // dtTo is kept at midnight here, and the filter below extends it to the end of that
            // day.
            base.dtTo = DateTimeTo;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        private AuditTrail_Environment() : base()
        {

        }
        #endregion

        #region public Methods
        /// <summary>
        /// Method to update the history from the storage
        /// </summary>
        public override void UpdateHistory()
        {
            // Errors are shown and swallowed. On a first-call failure environmentHistory stays
            // null, so the fill step in RefreshDataGrid throws, which is caught there and gives
            // null.
            try
            {
                // Get Environment history from the storage
                string sqlStr = "SELECT Environment_0.*, ";
                // Each System value is read twice, once from this version's System row and once
                // from the previous version's row (the Father alias), so the pair can be compared
                // by GetDifferences.
                sqlStr += " System.ScreenPpi AS ScreenPpi, ";
                sqlStr += " SystemFather.ScreenPpi AS ScreenPpiFather, ";
                sqlStr += " System.ForceChangePassword AS ForceChangePassword, ";
                sqlStr += " SystemFather.ForceChangePassword AS ForceChangePasswordFather, ";
                sqlStr += " System.ExportResults AS ExportResults, ";
                sqlStr += " SystemFather.ExportResults AS ExportResultsFather, ";
                sqlStr += " System.IncludeImages AS IncludeImages, ";
                sqlStr += " SystemFather.IncludeImages AS IncludeImagesFather, ";
                sqlStr += " System.ExportResultsFolder AS ExportResultsFolder, ";
                sqlStr += " SystemFather.ExportResultsFolder AS ExportResultsFolderFather, ";
                sqlStr += " System.RemoteInputFolder AS RemoteInputFolder, ";
                sqlStr += " SystemFather.RemoteInputFolder AS RemoteInputFolderFather, ";
                sqlStr += " System.AdmitOnlyStrongPasswords AS AdmitOnlyStrongPasswords, ";
                sqlStr += " SystemFather.AdmitOnlyStrongPasswords AS AdmitOnlyStrongPasswordsFather, ";
                sqlStr += " System.ForceNewCalibration AS ForceNewCalibration, ";
                sqlStr += " SystemFather.ForceNewCalibration AS ForceNewCalibrationFather, ";
                sqlStr += " System.CharListSeparator AS CharListSeparator, ";
                sqlStr += " SystemFather.CharListSeparator AS CharListSeparatorFather, ";
                sqlStr += " System.DaysToLapsePwd AS DaysToLapsePassword, ";
                sqlStr += " SystemFather.DaysToLapsePwd AS DaysToLapsePasswordFather, ";
                sqlStr += " System.UseSystemListSep AS UseSystemListSep, ";
                sqlStr += " SystemFather.UseSystemListSep AS UseSystemListSepFather, ";
                // Subqueries turn ids into names or serial numbers, so the audit shows readable
                // values and a change of device or reader shows up as a change of name. The
                // reader's previous column uses the FatherName suffix, which the candidates map
                // matches.
                sqlStr += " (SELECT Name FROM BarcodeReader BC1 Where BC1.Id=Environment_0.BarcodeReader) AS BarcodeReaderName, ";
                sqlStr += " (SELECT Name FROM BarcodeReader BC2 Where BC2.Id=Father.BarcodeReader) AS BarcodeReaderFatherName, ";
                // ModifiedBy is the creator's name and is shown as the performer for creation and
                // change events. DiscardedByName is used only for discard events.
                sqlStr += " (SELECT Name FROM User U1 WHERE U1.id = Environment_0.CreatedBy) AS ModifiedBy, ";
                sqlStr += " (SELECT Name FROM User U2 WHERE U2.id = Environment_0.DiscardedBy) AS DiscardedByName, ";
                sqlStr += " (SELECT Name FROM ImagingDevice WHERE ImagingDevice.id = Environment_0.ImagingDevice) AS ImagingDeviceName, ";
                sqlStr += " (SELECT CameraSN FROM ImagingDevice WHERE ImagingDevice.id = Environment_0.ImagingDevice) AS ImagingDeviceSN, ";
                sqlStr += " (SELECT Name FROM ImagingDevice WHERE ImagingDevice.id = Father.ImagingDevice) AS ImagingDeviceNameFather, ";
                sqlStr += " (SELECT CameraSN FROM ImagingDevice WHERE ImagingDevice.id = Father.ImagingDevice) AS ImagingDeviceSNFather, ";
                sqlStr += " (SELECT CalInterval FROM ImagingDevice WHERE ImagingDevice.id = Father.ImagingDevice) AS CalIntervalFather, ";
                sqlStr += " (SELECT CalInterval FROM ImagingDevice WHERE ImagingDevice.id = Environment_0.ImagingDevice) AS CalInterval, ";
                // The current values of these settings come from Environment_0.*, and only the
                // previous values need explicit Father aliases.
                sqlStr += " Father.MinutesForAutomaticLogout AS MinutesForAutomaticLogoutFather, ";
                sqlStr += " Father.DaysBetweenVerifications AS DaysBetweenVerificationsFather, ";
                sqlStr += " Father.ForceVerifications AS ForceVerificationsFather, ";
                // A non-null IdSon means a later version exists. FillEnvironmentEvents reports a
                // discard only when IdSon is DBNull.
                sqlStr += " Son.Id AS IdSon, ";
                sqlStr += " Father.Id AS FatherId, ";
                sqlStr += " Father.CreatedTime AS FatherCreatedTime, ";
                sqlStr += " Father.UTCCreatedTime AS FatherUTCCreatedTime, ";
                sqlStr += " Father.ReasonForChange AS FatherReasonForChange, ";
                sqlStr += " Father.CreatedBy AS FatherModifiedBy, ";
                // LanguageFather pairs with the Language column that Environment_0.* already
                // supplies.
                sqlStr += " Father.Language AS LanguageFather ";
                sqlStr += " FROM Environment AS Environment_0 ";
                // LEFT JOINs keep first versions and latest versions; their missing Father or Son
                // columns come back as DBNull.
                sqlStr += " LEFT JOIN Environment Son ON (Environment_0.Id = Son.PreviousVersion) ";
                sqlStr += " LEFT JOIN Environment Father ON (Environment_0.PreviousVersion=Father.Id) ";
                sqlStr += " LEFT JOIN System ON (Environment_0.System = System.Id) ";
                sqlStr += " LEFT JOIN System SystemFather ON (Father.System = SystemFather.Id) ";
                sqlStr += " ORDER BY Environment_0.CreatedTime ASC; ";

                // The table is cached and reused by every later RefreshDataGrid until
                // UpdateHistory runs again.
                environmentHistory = this.Storage.getDataTable(sqlStr);
            }
            catch (Exception e)
            {
                MessageBox.Show("AuditTrail_Environment.updateHistory Error:\n" + e.Message);
            }
        }

        /// <summary>
        /// Method to build the table with the environment events
        /// </summary>
        public override DataTable RefreshDataGrid()
        {
            //Calculate environment history
            if (environmentHistory == null)
            {
                // Loads only once. New versions appear only after an explicit UpdateHistory call.
                UpdateHistory();
            }

            // Build environment events
            DataTable machineEvents = NewEnvironmentEventsTable();
            try
            {

                // Any exception, such as a missing column or a null CreatedTime read as DateTime,
                // discards the partly built table and returns null.
                FillEnvironmentEvents(ref machineEvents);
            }
            catch (Exception e)
            {
                MessageBox.Show("AuditTrail_Environment.RefreshDataGrid Error:\n" + e.Message);
                return null;
            }
            return machineEvents;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Creates a new DataTable for the EnviromentHIstory and add the corresponding columns
        /// </summary>
        /// <returns></returns>
        private DataTable NewEnvironmentEventsTable()
        {
            // Previous and new values are stored as text, whatever the type of the setting.
            DataTable envEvents = new DataTable("EnvironmentEvents");
            envEvents.Columns.Add("Event", typeof(string)).Caption = Resources.Event;
            envEvents.Columns.Add("TimeStamp", typeof(DateTime)).Caption = Resources.Timestamp;
            envEvents.Columns.Add("UTCTimeStamp", typeof(DateTime)).Caption = Resources.UTCTimestamp;
            envEvents.Columns.Add("ModifiedBy", typeof(string)).Caption = Resources.Performer;
            envEvents.Columns.Add("ChangedProperty", typeof(string)).Caption = Resources.ChangedProperty;
            envEvents.Columns.Add("PreviousValue", typeof(string)).Caption = Resources.PreviousValue;
            envEvents.Columns.Add("NewValue", typeof(string)).Caption = Resources.NewValue;
            envEvents.Columns.Add("ReasonForChange", typeof(string)).Caption = Resources.ReasonForChange;
            return envEvents;
        }

        /// <summary>
        /// A first version gets one row, marked as a new record, with no previous or new values.
        /// </summary>
        private void FillNewEnvironmentEvent(ref DataRow newEvent, DataRow row)
        {
            // Fill any event as a new Environment
            newEvent["Event"] = "New Environment";
            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["ChangedProperty"] = "New Record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
            newEvent["ReasonForChange"] = row["ReasonForChange"];

        }

        /// <summary>
        /// Called once for each difference row, so one version can yield several events that share
        /// the same timestamp, performer and reason.
        /// </summary>
        private void FillChangedPropertyEvent(ref DataRow newEvent, DataRow row, DataRow differences)
        {
            // Fill any event as a changed record
            newEvent["Event"] = "Changed Property";
            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["ChangedProperty"] = differences["Property"];
            newEvent["PreviousValue"] = differences["PreviousValue"];
            newEvent["NewValue"] = differences["CurrentValue"];
            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        /// <summary>
        /// The timestamp and performer come from the discard columns, not the creation columns.
        /// </summary>
        private void FillDiscardedEnvironmentEvent(ref DataRow newEvent, DataRow row)
        {
            // Fill any event as a discarded record
            newEvent["Event"] = "Discarded Environment";
            newEvent["TimeStamp"] = row["DiscardedTime"];
            newEvent["UTCTimeStamp"] = row["UTCDiscardedTime"];
            newEvent["ModifiedBy"] = row["DiscardedByName"];
            newEvent["ChangedProperty"] = "Discarded Record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        /// <summary>
        /// Fill Environment Events Table from the history
        /// </summary>
        /// <param name="environmentEvents">Table to fill</param>
        private void FillEnvironmentEvents(ref DataTable environmentEvents)
        {
            // Traverse all environment configurations 
            foreach (DataRow row in environmentHistory.Rows)
            {
                // A version discarded with no later version gives a discard event, dated by its
                // discard time.
                if (row["DiscardedTime"] != DBNull.Value && row["IdSon"] == DBNull.Value)
                {
                    // Reading the value as DateTime is safe here because the check above has
                    // already ruled out DBNull.
                    DateTime discarded = row.Field<DateTime>("DiscardedTime");
                    // The end bound is midnight of dtTo plus 23:59:59.999, so a discard at any
                    // moment of that last day is included.
                    if (dtFrom <= discarded &&
                        dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= discarded)
                    {
                        DataRow discardEvent = environmentEvents.NewRow();
                        this.FillDiscardedEnvironmentEvent(ref discardEvent, row);
                        environmentEvents.Rows.Add(discardEvent);
                    }
                }

                // Check date Range:
                DateTime fecha = row.Field<DateTime>("CreatedTime");
                // Creation is filtered on its own. A version can therefore contribute its discard
                // event without its creation or change events, or the reverse.
                if (dtFrom <= fecha &&
                    dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= fecha)
                {
                    // New Row to include in the environmentEvents table
                    DataRow environmentEvent = environmentEvents.NewRow();
                    // Without a previous version the row is a creation. Otherwise only differences
                    // are reported, so a version identical to its parent adds no row.
                    if (row["PreviousVersion"] == DBNull.Value)
                    {
                        this.FillNewEnvironmentEvent(ref environmentEvent, row);
                        environmentEvents.Rows.Add(environmentEvent);
                    }
                    else
                    {
                        // Stores the candidates to compare between versions
                        Dictionary<string, string> candidates = new Dictionary<string, string>();

                        // Each key is the current-value column and each value is the
                        // previous-value column. Both names must match aliases in the query, or
                        // GetDifferences throws.
                        candidates.Add("ImagingDeviceName", "ImagingDeviceNameFather");
                        candidates.Add("ImagingDeviceSN", "ImagingDeviceSNFather");
                        candidates.Add("MinutesForAutomaticLogout", "MinutesForAutomaticLogoutFather");
                        candidates.Add("CalInterval", "CalIntervalFather");
                        candidates.Add("ScreenPpi", "ScreenPpiFather");
                        candidates.Add("ForceChangePassword", "ForceChangePasswordFather");
                        candidates.Add("AdmitOnlyStrongPasswords", "AdmitOnlyStrongPasswordsFather");
                        candidates.Add("ExportResults", "ExportResultsFather");
                        candidates.Add("IncludeImages", "IncludeImagesFather");
                        candidates.Add("ExportResultsFolder", "ExportResultsFolderFather");
                        candidates.Add("RemoteInputFolder", "RemoteInputFolderFather");
                        candidates.Add("ForceNewCalibration", "ForceNewCalibrationFather");
                        // The previous-value name follows the BarcodeReaderFatherName alias, not
                        // the usual Father suffix.
                        candidates.Add("BarcodeReaderName", "BarcodeReaderFatherName");
                        candidates.Add("Language", "LanguageFather");
                        candidates.Add("CharListSeparator", "CharListSeparatorFather");
                        candidates.Add("UseSystemListSep", "UseSystemListSepFather");
                        candidates.Add("DaysToLapsePassword", "DaysToLapsePasswordFather");
                        candidates.Add("DaysBetweenVerifications", "DaysBetweenVerificationsFather");
                        candidates.Add("ForceVerifications", "ForceVerificationsFather");

                        // GetDifferences compares the two columns of each pair within this single
                        // joined row.
                        foreach (DataRow differences in GetDifferences(row, candidates).Rows)
                        {
                            this.FillChangedPropertyEvent(ref environmentEvent, row, differences);
                            environmentEvents.Rows.Add(environmentEvent);
                            // Every added event needs a fresh DataRow, because a row already in
                            // the table cannot be added again. The last row created here is left
                            // detached and never added.
                            environmentEvent = environmentEvents.NewRow();
                        }
                    }
                    
                }
            }
        }

        #endregion
    }
}
