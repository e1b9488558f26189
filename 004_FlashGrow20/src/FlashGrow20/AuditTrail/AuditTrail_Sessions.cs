/*
 * Lists user sessions that fall inside the report window, newest first. UpdateHistory caches every
 * session, with the user's name in place of the user id. RefreshDataGrid loads that cache on first
 * use and copies each qualifying session into a new captioned table. A session qualifies if it
 * started in the window and either ended by the end limit, or is still open while the window
 * reaches the present.
 */
using FlashGrow20.Data;
using System;
using System.Data;
using System.Windows.Forms;
using NewAppFG2.Properties;

namespace FlashGrow20.AuditTrail
{
    class AuditTrail_Sessions : AuditTrail_Abstract
    {
        /// <summary>
        /// Null until UpdateHistory succeeds, and that null triggers the first load.
        /// </summary>
        private DataTable sessionsHistory;

        public AuditTrail_Sessions(IStorage storage) : base()
        {
            Storage = storage;
        }
        public AuditTrail_Sessions(IStorage storage, DateTime DateTimeFrom) : this(storage)
        {
            dtFrom = DateTimeFrom;
        }
        public AuditTrail_Sessions(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo) : this(storage, DateTimeFrom)
        {
            dtTo = DateTimeTo;
        }

        private AuditTrail_Sessions() { }


        public override void UpdateHistory()
        {
            try
            {
                //sessioni in ordine decrescente
                string strSQL = @"SELECT (SELECT Name FROM User WHERE User.id = Session.UserId) AS User, StartTime, EndTime, UTCStartTime, UTCEndTime FROM Session ORDER BY StartTime DESC;";

                // The query's column order must match NewSessionsEventsTable, because rows are
                // copied by position.
                sessionsHistory = Storage.getDataTable(strSQL);
            }
            catch (Exception ex)
            {
                MessageBox.Show("AuditTrail_Sessions.updateHistory Error:\n" + ex.Message);
            }
        }

        #region Refresh grid
        /// <summary>
        /// Five columns in the query's order: User, StartTime, EndTime, UTCStartTime, UTCEndTime.
        /// </summary>
        private DataTable NewSessionsEventsTable()
        {
            DataTable sessionsEvents = new DataTable("SessionsEvents");
            sessionsEvents.Columns.Add("User", System.Type.GetType("System.String"));
            sessionsEvents.Columns["User"].Caption = Resources.User;
            sessionsEvents.Columns.Add("StartTime", System.Type.GetType("System.DateTime"));
            sessionsEvents.Columns["StartTime"].Caption = Resources.StartTimestamp;
            sessionsEvents.Columns.Add("EndTime", System.Type.GetType("System.DateTime"));
            sessionsEvents.Columns["EndTime"].Caption = Resources.EndTimestamp;
            sessionsEvents.Columns.Add("UTCStartTime", System.Type.GetType("System.DateTime"));
            sessionsEvents.Columns["UTCStartTime"].Caption = Resources.StartUTCTimestamp;
            sessionsEvents.Columns.Add("UTCEndTime", System.Type.GetType("System.DateTime"));
            sessionsEvents.Columns["UTCEndTime"].Caption = Resources.EndUTCTimestamp;

            return sessionsEvents;
        }
        private void FillSessionsEvents(ref DataTable sessionsEvents)
        {
            foreach (DataRow row in sessionsHistory.Rows)
            {
                // A null StartTime makes Field<DateTime> throw; RefreshDataGrid catches this and
                // returns null.
                DateTime dt = row.Field<DateTime>("StartTime");

                // Both limits are tested against the start time. The end limit is dtTo plus
                // 23:59:59.999, so the whole end day counts.
                if (this.dtFrom <= dt)
                    if ((this.dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= dt)) //aggiungendo al dtTO un giorno il giorno sel to è compreso
                    {
                        DataRow newEvent = sessionsEvents.NewRow();
                        if (row["EndTime"] == DBNull.Value) //se sessione è in corso 
                        {                               //però devo visualizzare solo se la data selezionata del To è la corrente oppure futura 
                            // If dtTo is an earlier day than today, the limit falls before
                            // DateTime.Now and open sessions are hidden. If it is today or a later
                            // day, they are shown.
                            if (this.dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= DateTime.Now)
                            {
                                newEvent.ItemArray = row.ItemArray;
                                sessionsEvents.Rows.Add(newEvent);
                            }
                        }
                        else if ((DateTime)row["EndTime"] <= this.dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)))
                        {
                            // A closed session is listed only if it also ended within the end
                            // limit, so a session that starts in the window and ends after it is
                            // left out.
                            newEvent.ItemArray = row.ItemArray;
                            sessionsEvents.Rows.Add(newEvent);
                        }
                    }


            }
        }
        /// <summary>
        /// Reuses the cache after the first call, so sessions opened or closed later appear only
        /// after UpdateHistory runs again. The open-session check still uses the current time on
        /// each call.
        /// </summary>
        public override DataTable RefreshDataGrid()
        {
            if (this.sessionsHistory == null)
            {
                UpdateHistory();
            }

            DataTable sessionsEvents = NewSessionsEventsTable();

            try
            {
                FillSessionsEvents(ref sessionsEvents);
            }
            catch (Exception ex)
            {
                MessageBox.Show("AuditTrail_Sessions.RefreshDataGrid Error:\n" + ex.Message);
                return null;
            }
            return sessionsEvents;
        }
        #endregion
    }
}
