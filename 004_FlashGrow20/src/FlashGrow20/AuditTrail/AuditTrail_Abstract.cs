/*
 * Holds what every audit-trail report shares: a storage handle and a date window whose two ends
 * are cut to midnight. Subclasses load raw history in UpdateHistory and turn it into a display
 * table in RefreshDataGrid. GetDifferences lets them compare current and previous values of the
 * same setting when both sit side by side in one joined row.
 */
using FlashGrow20.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace FlashGrow20.AuditTrail
{
    /// <summary>
    /// Abstract AuditTrail class that every subclass should implement
    /// </summary>
    public abstract class AuditTrail_Abstract : IAuditTrail
    {
        #region private attributes 
        /// <summary>
        /// Window bounds; the setters keep only the date part, while the constructor assigns the
        /// fields directly.
        /// </summary>
        private DateTime _dtFrom, _dtTo; 
        private IStorage storage;
        #endregion

        #region public Methods
        /// <summary>
        /// Abstract method that updates history
        /// </summary>
        public abstract void UpdateHistory();
        /// <summary>
        /// Abstract method to update datagrid
        /// </summary>
        /// <returns></returns>
        public abstract DataTable RefreshDataGrid();

        #endregion

        #region Accessors

        /// <summary>
        /// Get/set starting Date to consider
        /// </summary>
        public DateTime dtFrom
        {
            get { return _dtFrom; }
            // Dropping the time makes the lower bound midnight, so every event on that day passes
            // a `dtFrom <= time` test.
            set { _dtFrom = value.Date; }
        }

        /// <summary>
        /// Get/set ending date to consider
        /// </summary>
        public DateTime dtTo
        {
            get
            {
                return _dtTo;
            }
            set
            {
                // Stored at midnight; subclasses add 23:59:59.999 before comparing, so the whole
                // end day is included.
                _dtTo = value.Date; 
            }
        }

        /// <summary>
        /// Get/set storage to consider
        /// </summary>
        public IStorage Storage
        {
            get
            {
                return storage;
            }
            set
            {
                storage = value;
            }
        }

        #endregion

        #region protected Methods
        /// <summary>
        /// Each key in candidates names a current-value column and its value names the
        /// previous-value column in the same row. Both columns must exist, or the DataRow indexer
        /// throws. The result has one string row per differing pair and is empty when nothing
        /// differs.
        /// </summary>
        protected DataTable GetDifferences(
    System.Data.DataRow row,
    Dictionary<string, string> candidates)
        {
            // Create Table to store the Differences
            DataTable differences = new DataTable("Diferences");
            differences.Columns.Add("Property", "".GetType());
            differences.Columns.Add("PreviousValue", "".GetType());
            differences.Columns.Add("CurrentValue", "".GetType());

            // traverse the elements of the row to check for differences
            foreach (string key in candidates.Keys)
            {
                // Both sides present: a pair counts as changed when the text of the values
                // differs; for example 5 and 10 differ, while equal text matches.
                if (row[key] != DBNull.Value &&
                    row[candidates[key]] != DBNull.Value &&
                    row[key].ToString().CompareTo(row[candidates[key]].ToString()) != 0)
                {
                    // Save in a row the difference found
                    DataRow dr = differences.NewRow();
                    dr["Property"] = key;
                    dr["PreviousValue"] = row[candidates[key]];
                    dr["CurrentValue"] = row[key];
                    differences.Rows.Add(dr);
                }
                else if (row[key] != DBNull.Value && row[candidates[key]] == DBNull.Value)
                {
                    // Value has been added
                    if (!String.IsNullOrWhiteSpace(row[key].ToString()))
                    {
                        DataRow dr = differences.NewRow();
                        dr["Property"] = key;
                        dr["PreviousValue"] = DBNull.Value;
                        dr["CurrentValue"] = row[key];
                        differences.Rows.Add(dr);
                    }
                }
                else if (row[key] == DBNull.Value && row[candidates[key]] != DBNull.Value)
                {
                    if (!String.IsNullOrWhiteSpace(row[candidates[key]].ToString()))
                    {
                        DataRow dr = differences.NewRow();
                        dr["Property"] = key;
                        dr["PreviousValue"] = row[candidates[key]];
                        dr["CurrentValue"] = DBNull.Value;
                        differences.Rows.Add(dr);
                    }
                }
            }
            return differences;
        }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        protected AuditTrail_Abstract()
        {
            // The default end leaves two days of headroom, so adding 23:59:59.999 in a subclass
            // stays below DateTime.MaxValue instead of throwing.
            _dtFrom = DateTime.MinValue;
            _dtTo = DateTime.MaxValue.AddDays(-2);
        }
    }
}
