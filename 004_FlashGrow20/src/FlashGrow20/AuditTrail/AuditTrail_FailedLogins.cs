using FlashGrow20.Data;
using NewAppFG2.Properties;
using System;
using System.Data;
using System.Windows.Forms;

namespace FlashGrow20.AuditTrail
{
    /// <summary>
    /// Class that generates the AuditTrail of the failed logins
    /// </summary>
    class AuditTrail_FailedLogins : AuditTrail_Abstract
    {
        #region private attributes 
        /// <summary>
        /// data table that stores the Failed Logins History
        /// </summary>
        DataTable failedLoginsHistory;
        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        public AuditTrail_FailedLogins(IStorage storage)
        {
            // No date bounds are given, so the base defaults apply.
            base.Storage = storage;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        /// <param name="DateTimeFrom">Start date to filter results</param>
        public AuditTrail_FailedLogins(IStorage storage, DateTime DateTimeFrom)
        {
            base.Storage = storage;
            base.dtFrom = DateTimeFrom;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        /// <param name="DateTimeFrom">Start date to filter results</param>
        /// <param name="DateTimeTo">End date to filter results</param>
        public AuditTrail_FailedLogins(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo)
        {
            base.Storage = storage;
            base.dtFrom = DateTimeFrom;
            base.dtTo = DateTimeTo;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        private AuditTrail_FailedLogins() : base()
        {

        }
        #endregion

        #region public Methods
        /// <summary>
        /// Method to update the history from the storage
        /// </summary>
        public override void UpdateHistory()
        {
            try
            {
                // Get failed logins history from the storage
                string sqlStr = "SELECT * FROM FailedLogins ORDER BY CreatedTime ASC;";
                // SELECT * copies every column; the events table has three, so the rows must have
                // a matching shape when copied through ItemArray.
                failedLoginsHistory = this.Storage.getDataTable(sqlStr);
            }
            catch (Exception e)
            {
                // On failure the history stays null; FillFailedLoginsEvents checks for that and
                // returns an empty table.
                MessageBox.Show("AuditTrail_FailedLogins.updateHistory Error:\n" + e.Message);
            }
        }

        /// <summary>
        /// Method to build the table with the failed logins events
        /// </summary>
        public override DataTable RefreshDataGrid()
        {
            //Calculate failed logins history
            if (failedLoginsHistory == null)
            {
                // Cached after the first load; refreshing with new dates only filters it again.
                UpdateHistory();
            }

            // Build failed logins events
            DataTable failedLoginsEvents = NewFailedLoginsEventsTable();
            try
            {

                // A null history gives an empty table here, unlike the other audit trails, which
                // return null.
                FillFailedLoginsEvents(ref failedLoginsEvents);
            }
            catch (Exception e)
            {
                MessageBox.Show("AuditTrail_FailedLogins.RefreshDataGrid Error:\n" + e.Message);
                // Callers still need to handle null for errors during copying.
                return null;
            }
            return failedLoginsEvents;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Creates a new DataTable for the FailedLoginsEvents and add the corresponding columns
        /// </summary>
        /// <returns></returns>
        private DataTable NewFailedLoginsEventsTable()
        {
            DataTable failedLogins = new DataTable("FailedLoginsEvents");
            // Columns are matched by position to the query result when rows are copied, not by
            // name.
            failedLogins.Columns.Add("UserName", typeof(string)).Caption = Resources.UserName;
            failedLogins.Columns.Add("CreatedTime", typeof(DateTime)).Caption = Resources.Timestamp;
            failedLogins.Columns.Add("UTCCreatedTime", typeof(DateTime)).Caption = Resources.UTCTimestamp;
            return failedLogins;
        }

        /// <summary>
        /// Fill failed logins Events Table from the history
        /// </summary>
        /// <param name="failedLoginsEvents">Table to fill</param>
        private void FillFailedLoginsEvents(ref DataTable failedLoginsEvents)
        {
            // Guards against a failed load, so an empty table is returned instead of an exception.
            if (this.failedLoginsHistory != null)
            {
                // Traverse all failed logins 
                foreach (DataRow row in failedLoginsHistory.Rows)
                {
                    // Check date Range:
                    DateTime fecha = row.Field<DateTime>("CreatedTime");
                    // The range includes the whole dtTo day, up to 23:59:59.999.
                    if (dtFrom <= fecha &&
                        dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= fecha)
                    {
                        // New Row to include in the failedLoginsEvents table
                        DataRow machineEvent = failedLoginsEvents.NewRow();
                        // Copy by position; if the stored row has more values than the three
                        // columns, this throws and RefreshDataGrid returns null.
                        machineEvent.ItemArray = row.ItemArray;
                        failedLoginsEvents.Rows.Add(machineEvent);

                    }
                }
            }
        }
        #endregion
    }
}
