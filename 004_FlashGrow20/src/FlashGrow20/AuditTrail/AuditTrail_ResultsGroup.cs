/*
 * Lists results groups created within the report window, one grid row per group. Each row holds
 * the group's comment, its creation and discard times, and the name of the user who discarded it.
 * UpdateHistory queries the whole ResultsGroup table into a cache ordered by creation time.
 * RefreshDataGrid loads that cache on first use and copies the rows whose CreatedTime lies in the
 * window into a fresh captioned table.
 */
using FlashGrow20.Data;
using System;
using System.Data;
using System.Windows.Forms;
using NewAppFG2.Properties;

namespace FlashGrow20.AuditTrail
{
    class AuditTrail_ResultsGroup : AuditTrail_Abstract
    {
        /// <summary>
        /// Null until UpdateHistory succeeds; RefreshDataGrid uses that to decide whether to query.
        /// </summary>
        DataTable resultsGroupHistory;

        public AuditTrail_ResultsGroup(IStorage storage) : base()
        {
            Storage = storage;
        }
        public AuditTrail_ResultsGroup(IStorage storage, DateTime DateTimeFrom) : this(storage)
        {
            dtFrom = DateTimeFrom;
        }
        public AuditTrail_ResultsGroup(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo) : this(storage, DateTimeFrom)
        {
            dtTo = DateTimeTo;
        }
        /// <summary>
        /// Private so that no instance exists without a storage.
        /// </summary>
        private AuditTrail_ResultsGroup() { }


        public override void UpdateHistory()
        {
            try
            {

                // The column order here must match NewResultsGroupEventsTable, because rows are
                // copied by ItemArray position. DiscardedBy holds the user's name, and is null
                // when the group was never discarded.
                string strSQL = @"SELECT Name, Text, CreatedTime, UTCCreatedTime, DiscardedTime, UTCDiscardedTime, (SELECT Name FROM User WHERE Id = ResultsGroup.DiscardedBy) AS DiscardedBy FROM ResultsGroup ORDER BY CreatedTime ASC;";

                this.resultsGroupHistory = Storage.getDataTable(strSQL);
            }
            catch (Exception ex)
            {
                MessageBox.Show("AuditTrail_ResultsGroup.updateHistory Error:\n" + ex.Message);
            }
        }

        #region Refresh grid
        /// <summary>
        /// Seven columns, in the same order as the query.
        /// </summary>
        private DataTable NewResultsGroupEventsTable()
        {
            DataTable resultsGroupEvents = new DataTable("ResultsGroupEvents");
            resultsGroupEvents.Columns.Add("Name", System.Type.GetType("System.String"));
            resultsGroupEvents.Columns["Name"].Caption = Resources.Name;
            resultsGroupEvents.Columns.Add("Text", System.Type.GetType("System.String"));
            resultsGroupEvents.Columns["Text"].Caption = Resources.Comment;
            resultsGroupEvents.Columns.Add("CreatedTime", System.Type.GetType("System.DateTime"));
            resultsGroupEvents.Columns["CreatedTime"].Caption = Resources.CreationTimestamp;
            resultsGroupEvents.Columns.Add("UTCCreatedTime", System.Type.GetType("System.DateTime"));
            resultsGroupEvents.Columns["UTCCreatedTime"].Caption = Resources.CreationUTCTimestamp;
            resultsGroupEvents.Columns.Add("DiscardedTime", System.Type.GetType("System.DateTime"));
            resultsGroupEvents.Columns["DiscardedTime"].Caption = Resources.DeletionTimestamp;
            resultsGroupEvents.Columns.Add("UTCDiscardedTime", System.Type.GetType("System.DateTime"));
            resultsGroupEvents.Columns["UTCDiscardedTime"].Caption = Resources.DeletionUTCTimestamp;
            resultsGroupEvents.Columns.Add("DiscardedBy", System.Type.GetType("System.String"));
            resultsGroupEvents.Columns["DiscardedBy"].Caption = Resources.DeletedBy;

            return resultsGroupEvents;
        }
        private void FillResultsGroupEvents(ref DataTable resultsGroupEvents)
        {
            // Only CreatedTime is filtered. A group created in the window is listed even if it was
            // discarded after it, and a group discarded in the window but created earlier is not
            // listed.
            foreach (DataRow row in this.resultsGroupHistory.Rows)
            {
                DateTime dt = row.Field<DateTime>("CreatedTime");
                if ((this.dtFrom <= dt) && (this.dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= dt)) //aggiungendo al dtTO un giorno il giorno sel to è compreso
                {
                    DataRow newEvent = resultsGroupEvents.NewRow();
                    // Positional copy of all seven values.
                    newEvent.ItemArray = row.ItemArray;
                    resultsGroupEvents.Rows.Add(newEvent);
                }
            }
        }
        /// <summary>
        /// Later calls reuse the cache, so new groups appear only after UpdateHistory runs again.
        /// Any failure while filling shows a message and returns null.
        /// </summary>
        public override DataTable RefreshDataGrid()
        {
            if (this.resultsGroupHistory == null)
            {
                UpdateHistory();
            }

            DataTable resultsGroupEvents = NewResultsGroupEventsTable();

            try
            {
                FillResultsGroupEvents(ref resultsGroupEvents);
            }
            catch (Exception ex)
            {
                MessageBox.Show("AuditTrail_ResultsGroup.RefreshDataGrid Error:\n" + ex.Message);
                return null;
            }
            return resultsGroupEvents;
        }
        #endregion 
    }
}
