/*
 * Builds a user audit trail. UpdateHistory loads every stored user version into usersHistory,
 * along with its creator, discarder, role and links to its previous and next versions.
 * RefreshDataGrid turns those rows into a table of events limited to the dtFrom–dtTo day range.
 * RefreshDataGrid calls UpdateHistory only while usersHistory is null, so later refreshes reuse
 * the cached rows until UpdateHistory runs again. A row without PreviousVersion gives a New User
 * event, a row with one gives a Changed Property event per differing tracked column, and the
 * latest version of a discarded user gives a Discarded User event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FlashGrow20.Data;

namespace FlashGrow20.AuditTrail
{
    class AuditTrail_Users : AuditTrail_Abstract
    {
        /// <summary>
        /// Cached query result, one row per user version ordered by CreatedTime; null until
        /// UpdateHistory first succeeds.
        /// </summary>
        private DataTable usersHistory;

        /// <summary>
        /// Leaves dtFrom and dtTo unchanged; the other constructors also set one or both range
        /// limits.
        /// </summary>
        public AuditTrail_Users(IStorage storage)
        {
            Storage = storage;
        }

        public AuditTrail_Users(IStorage storage, DateTime DateTimeFrom)
        {
            Storage = storage;
            dtFrom = DateTimeFrom;
        }

        public AuditTrail_Users(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo)
        {
            Storage = storage;
            dtFrom = DateTimeFrom;
            dtTo = DateTimeTo;
        }

        /// <summary>
        /// Private, so every instance is built with a Storage to query.
        /// </summary>
        private AuditTrail_Users() { }

        /* Updates the history of users by requesting it to the DB.
         * Query composition
         * 
         * ModifiedBy and DiscardedByName are the names of the users who created and discarded each row.
         * RoleName is the role of the row, FatherRoleName the role of its previous version.
         * 
         * Son is the next version of the row (U1.Id = Son.PreviousVersion), Father is the previous one (U1.PreviousVersion = Father.Id).
         * Both are left joins, so rows without a following or previous version are kept and those columns are DBNull.
         * 
         * The Father columns are later compared with the row's own columns to find the changed properties.
         */
        public override void UpdateHistory()
        {
            try
            {
                string consulta = "SELECT ";

                consulta += "(SELECT Name FROM User U3 WHERE U3.id = U1.CreatedBy) AS ModifiedBy,";
                consulta += "(SELECT Name FROM User U4 WHERE U4.id = U1.DiscardedBy) AS DiscardedByName,";
                consulta += "(SELECT Name FROM Role R2 WHERE R2.id = Father.Role) AS FatherRoleName,";

                // U1.* supplies PreviousVersion, CreatedTime, DiscardedTime, Name and the other
                // columns FillUsersEvents reads by name, so these aliases must match the names
                // used there and in the difference column map.
                consulta += "U1.*, R1.Name AS RoleName, ";

                consulta += "Son.Id AS IdSon,";
                consulta += "Father.Id AS FatherId, Father.PwdDateCreation AS PwdDateCreationFather, Father.Role AS FatherRole, Father.TimesToBlock AS TimesToBlockFather ";

                // Inner join, so a user whose Role has no matching Role row is left out of the
                // history.
                consulta += "FROM User U1 JOIN Role R1 ON (R1.Id = U1.Role) ";

                consulta += "LEFT JOIN User Son ON (U1.Id = Son.PreviousVersion) ";

                consulta += "LEFT JOIN User Father ON (U1.PreviousVersion = Father.Id) ";
                consulta += "ORDER BY U1.CreatedTime ASC;";

                // If the query throws, usersHistory keeps its previous value, which is null on the
                // first call.
                usersHistory = Storage.getDataTable(consulta);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; if usersHistory is still null, FillUsersEvents
                // then fails on it, and RefreshDataGrid reports that and returns null.
                MessageBox.Show("AuditTrail_Users.updateUsersHistory Error:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Column names must match the keys the Fill methods write; captions come from localized
        /// resources for the grid headers.
        /// </summary>
        private DataTable NewUsersEventsTable()
        {
            DataTable dtUsersEvents = new DataTable("UsersEvents");
            dtUsersEvents.Columns.Add("Event", typeof(string)).Caption = NewAppFG2.Properties.Resources.Event;
            dtUsersEvents.Columns.Add("Name", typeof(string)).Caption = NewAppFG2.Properties.Resources.Name;
            dtUsersEvents.Columns.Add("TimeStamp", typeof(DateTime)).Caption = NewAppFG2.Properties.Resources.Timestamp;
            dtUsersEvents.Columns.Add("UTCTimeStamp", typeof(DateTime)).Caption = NewAppFG2.Properties.Resources.UTCTimestamp;
            dtUsersEvents.Columns.Add("ModifiedBy", typeof(string)).Caption = NewAppFG2.Properties.Resources.Performer;
            dtUsersEvents.Columns.Add("Role", typeof(string)).Caption = NewAppFG2.Properties.Resources.Role;
            dtUsersEvents.Columns.Add("ChangedProperty", typeof(string)).Caption = NewAppFG2.Properties.Resources.ChangedProperty;
            dtUsersEvents.Columns.Add("PreviousValue", typeof(string)).Caption = NewAppFG2.Properties.Resources.PreviousValue;
            dtUsersEvents.Columns.Add("NewValue", typeof(string)).Caption = NewAppFG2.Properties.Resources.NewValue;
            return dtUsersEvents;
        }

        /// <summary>
        /// A creation event has no before or after value, so both are set to DBNull.
        /// </summary>
        private void FillNewUserEvent(ref DataRow newEvent, DataRow row)
        {
            newEvent["Event"] = "New User";

            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["Name"] = row["Name"];
            newEvent["Role"] = row["RoleName"];
            newEvent["ChangedProperty"] = "New record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
        }

        /// <summary>
        /// differences is one row from GetDifferences, read through its Property, PreviousValue and
        /// CurrentValue columns; time and performer are those of the new version, because each
        /// version records who created it.
        /// </summary>
        private void FillEditedUserEvent(ref DataRow newEvent, DataRow row, DataRow differences)
        {
            newEvent["Event"] = "Changed Property";

            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["Name"] = row["Name"];
            newEvent["Role"] = row["RoleName"];
            newEvent["ChangedProperty"] = differences["Property"];
            newEvent["PreviousValue"] = differences["PreviousValue"];
            newEvent["NewValue"] = differences["CurrentValue"];
        }

        /// <summary>
        /// Uses the discard time and DiscardedByName instead of the creation data.
        /// </summary>
        private void FillDiscardedUserEvent(ref DataRow newEvent, DataRow row)
        {
            newEvent["Event"] = "Discarded User";

            newEvent["TimeStamp"] = row["DiscardedTime"];
            newEvent["UTCTimeStamp"] = row["UTCDiscardedTime"];
            newEvent["ModifiedBy"] = row["DiscardedByName"];
            newEvent["Name"] = row["Name"];
            newEvent["Role"] = row["RoleName"];
            newEvent["ChangedProperty"] = "Discarded record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
        }

        private void FillUsersEvents(ref DataTable usersEvents)
        {
            foreach (DataRow row in usersHistory.Rows)
            {
                DateTime createdTime = row.Field<DateTime>("CreatedTime");
                // The upper bound is dtTo plus 23:59:59.999, so a dtTo at midnight covers that
                // whole day: a row created at 18:30 that day passes, one created at 00:00 the next
                // day does not.
                if (dtFrom <= createdTime && dtTo.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999) >= createdTime)
                {
                    DataRow newEvent = usersEvents.NewRow();
                    // No previous version means the row is the first version of the user;
                    // otherwise it is an edit compared against the Father columns.
                    if (row["PreviousVersion"] == DBNull.Value)
                    {
                        FillNewUserEvent(ref newEvent, row);
                        usersEvents.Rows.Add(newEvent);
                    }
                    else
                    {
                        // Keys are the row's own columns and values the aliased columns of its
                        // previous version; only password creation date, role name and
                        // times-to-block are compared.
                        Dictionary<string, string> differingColumns = new Dictionary<string, string>();
                        differingColumns.Add("PwdDateCreation", "PwdDateCreationFather");
                        differingColumns.Add("RoleName", "FatherRoleName");
                        differingColumns.Add("TimesToBlock", "TimesToBlockFather");
                        foreach (DataRow dif in GetDifferences(row, differingColumns).Rows)
                        {
                            FillEditedUserEvent(ref newEvent, row, dif);
                            usersEvents.Rows.Add(newEvent);
                            // A DataRow can belong to a table only once, so a fresh row is made
                            // for each difference; the last one made is never added and is
                            // dropped.
                            newEvent = usersEvents.NewRow();
                        }
                    }
                }

                // Checked apart from the creation filter, so a user created before the range but
                // discarded within it still gets an event; rows with a following version (IdSon
                // set) are skipped, so the discard is reported only for the latest version.
                if ((row["DiscardedTime"] != DBNull.Value) &&
                    ((DateTime)row["DiscardedTime"] >= dtFrom) &&
                    ((DateTime)row["DiscardedTime"] <= dtTo.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999)) &&
                    (row["IdSon"] == DBNull.Value))
                {
                    DataRow newEvent = usersEvents.NewRow();
                    FillDiscardedUserEvent(ref newEvent, row);
                    usersEvents.Rows.Add(newEvent);
                }
            }
        }

        public override DataTable RefreshDataGrid()
        {
            // Loads the history only once; later calls filter the cached rows, which lets a new
            // date range be applied without querying again.
            if (usersHistory == null)
                UpdateHistory();

            DataTable usersEvents = NewUsersEventsTable();

            try
            {
                FillUsersEvents(ref usersEvents);
            }
            catch (Exception ex)
            {
                MessageBox.Show("AuditTrail_Users.RefreshDataGrid Error:\n" + ex.Message);
                // Callers get null instead of a partial table when filling fails.
                return null;
            }
            return usersEvents;
        }
    }
}
