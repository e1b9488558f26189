/*
 * Lists software version updates. UpdateHistory reads every row of Versions, ordered by
 * UpdatedTime, into versionsHistory. RefreshDataGrid copies the rows whose UpdatedTime falls in
 * the dtFrom–dtTo day range into a new table for display. The history is loaded on the first
 * RefreshDataGrid call while versionsHistory is null and is reused afterwards, and failures are
 * shown in a localized message box.
 */
using System;
using System.Data;
using System.Windows.Forms;
using FlashGrow20.Data;

namespace FlashGrow20.AuditTrail
{
    class AuditTrail_Versions : AuditTrail_Abstract
    {
        /// <summary>
        /// Cached Versions rows in the column order Item, VersionNumber, UpdatedTime,
        /// UTCUpdatedTime; null until UpdateHistory first succeeds.
        /// </summary>
        private DataTable versionsHistory;

        /// <summary>
        /// Leaves dtFrom and dtTo unchanged; the other constructors also set one or both range
        /// limits.
        /// </summary>
        public AuditTrail_Versions(IStorage storage)
        {
            Storage = storage;
        }

        public AuditTrail_Versions(IStorage storage, DateTime DateTimeFrom)
        {
            Storage = storage;
            dtFrom = DateTimeFrom;
        }

        public AuditTrail_Versions(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo)
        {
            Storage = storage;
            dtFrom = DateTimeFrom;
            dtTo = DateTimeTo;
        }

        private AuditTrail_Versions() { }

        public override void UpdateHistory()
        {
            try
            {
                // update table versionHistory
                string consulta = "SELECT Type AS Item, VersionNumber, UpdatedTime, UTCUpdatedTime FROM Versions ORDER BY UpdatedTime ASC;";
                versionsHistory = Storage.getDataTable(consulta);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so versionsHistory may stay null and the
                // following fill then fails inside RefreshDataGrid.
                MessageBox.Show(NewAppFG2.Properties.Resources.AuditTrail_VersionsUpdateHistoryError + "\n" + ex.Message);
            }
        }

        /// <summary>
        /// Column order must match the SELECT in UpdateHistory, because FillVersionsEvents copies
        /// rows by position.
        /// </summary>
        private DataTable NewVersionsEventsTable()
        {
            DataTable dtVersionsEvents = new DataTable("VersionsEvents");
            dtVersionsEvents.Columns.Add("Item", typeof(string)).Caption = NewAppFG2.Properties.Resources.Item;
            dtVersionsEvents.Columns.Add("VersionNumber", typeof(string)).Caption = NewAppFG2.Properties.Resources.Version;
            dtVersionsEvents.Columns.Add("UpdatedTime", typeof(DateTime)).Caption = NewAppFG2.Properties.Resources.UpdateTimestamp;
            dtVersionsEvents.Columns.Add("UTCUpdatedTime", typeof(DateTime)).Caption = NewAppFG2.Properties.Resources.UpdateUTCTimestamp;
            return dtVersionsEvents;
        }

        private void FillVersionsEvents(ref DataTable versionsEvents)
        {
            foreach (DataRow row in versionsHistory.Rows)
            {
                DateTime updatedTime = row.Field<DateTime>("UpdatedTime");
                // As for users, dtTo is widened to its last millisecond, so a midnight dtTo
                // includes updates made at any time that day.
                if (dtFrom <= updatedTime && dtTo.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999) >= updatedTime)
                {
                    DataRow newEvent = versionsEvents.NewRow();
                    // Copies the values positionally, relying on the matching column order of
                    // query and table.
                    newEvent.ItemArray = row.ItemArray;
                    versionsEvents.Rows.Add(newEvent);
                }
            }
        }

        public override DataTable RefreshDataGrid()
        {
            if (versionsHistory == null)
                UpdateHistory();

            DataTable versionsEvents = NewVersionsEventsTable();

            try
            {
                FillVersionsEvents(ref versionsEvents);
            }
            catch (Exception ex)
            {
                MessageBox.Show(NewAppFG2.Properties.Resources.AuditTrail_VersionsRefreshError + "\n" + ex.Message);
                // Returns null instead of a partial table, so callers must handle a failed
                // refresh.
                return null;
            }
            return versionsEvents;
        }
    }
}
