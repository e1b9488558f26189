using FlashGrow20.Data;
using NewAppFG2.Properties;
using System;
using System.Data;
using System.Windows.Forms;

namespace FlashGrow20.AuditTrail
{
    /// <summary>
    /// Class that generates the AuditTrail of the calibrations performed
    /// </summary>
    class AuditTrail_CalibrationResults : AuditTrail_Abstract
    {
        #region private attributes 
        /// <summary>
        /// Stores the data table with all calibration results history
        /// </summary>
        DataTable calibrationResultsHistory;
        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        public AuditTrail_CalibrationResults(IStorage storage)
        {
            base.Storage = storage;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage to consider</param>
        /// <param name="DateTimeFrom">Start date to filter results</param>
        public AuditTrail_CalibrationResults(IStorage storage, DateTime DateTimeFrom)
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
        public AuditTrail_CalibrationResults(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo)
        {
            base.Storage = storage;
            base.dtFrom = DateTimeFrom;
            base.dtTo = DateTimeTo;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        private AuditTrail_CalibrationResults() : base()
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
                // Get calibration history from the storage
                string sqlStr = "SELECT (SELECT Name FROM User WHERE Id = CalibrationRun.CreatedBy) AS Operator, OffsetX, OffsetY, OffsetZ, CreatedTime, UTCCreatedTime" +
                    " FROM CalibrationRun ORDER BY UTCCreatedTime ASC;";
                // Column order here must match NewCalibrationResultsEventsTable, because rows are
                // copied by position through ItemArray.
                calibrationResultsHistory = this.Storage.getDataTable(sqlStr);
            }
            catch (Exception e)
            {
                // Failure is only reported; the history stays null and a later refresh tries to
                // load it again.
                MessageBox.Show("AuditTrail_CalibrationResults.UpdateHistory Error:\n" + e.Message);
            }
        }

        /// <summary>
        /// Method to build the table with the calibration results events
        /// </summary>
        public override DataTable RefreshDataGrid()
        {
            //Calculate calibration history
            if (calibrationResultsHistory == null)
            {
                // History is loaded once and cached; changing dtFrom or dtTo only refilters the
                // cached rows, so new database rows need an explicit UpdateHistory.
                UpdateHistory();
            }

            // Build calibration results events
            DataTable calibrationResultsEvents = NewCalibrationResultsEventsTable();
            try
            {

                // If the load failed, calibrationResultsHistory is still null, and the
                // NullReferenceException thrown here is caught below, so the caller gets null.
                FillCalibrationResultsEvents(ref calibrationResultsEvents);
            }
            catch (Exception e)
            {
                MessageBox.Show("AuditTrail_CalibrationResults.RefreshDataGrid Error:\n" + e.Message);
                // Callers must handle a null table when an error occurs.
                return null;
            }
            return calibrationResultsEvents;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Creates a new DataTable for the calibrationResultsEvents and add the corresponding columns
        /// </summary>
        /// <returns></returns>
        private DataTable NewCalibrationResultsEventsTable()
        {
            DataTable calibrationResultsEvents = new DataTable("CalibrationResultsEvents");
            // Captions come from resources, so the grid headers follow the UI language while
            // column names stay fixed.
            calibrationResultsEvents.Columns.Add("Operator", typeof(string)).Caption = Resources.Performer;
            calibrationResultsEvents.Columns.Add("OffsetX", typeof(double)).Caption = Resources.OffsetX;
            calibrationResultsEvents.Columns.Add("OffsetY", typeof(double)).Caption = Resources.OffsetY;
            calibrationResultsEvents.Columns.Add("OffsetZ", typeof(double)).Caption = Resources.OffsetZ;
            calibrationResultsEvents.Columns.Add("CreatedTime", typeof(DateTime)).Caption = Resources.Timestamp;
            calibrationResultsEvents.Columns.Add("UTCCreatedTime", typeof(DateTime)).Caption = Resources.UTCTimestamp;
            return calibrationResultsEvents;
        }

        /// <summary>
        /// Fill Calibration Results Events Table from the history
        /// </summary>
        /// <param name="calibrationResultsEvents">Table to fill</param>
        private void FillCalibrationResultsEvents(ref DataTable calibrationResultsEvents)
        {
            // Traverse all calibration runs 
            foreach (DataRow row in calibrationResultsHistory.Rows)
            {
                // Check date Range:
                DateTime fecha = row.Field<DateTime>("CreatedTime");
                // Inclusive range: for dtTo of 5 March the limit is 5 March 23:59:59.999. A null
                // CreatedTime makes Field<DateTime> throw and aborts the whole fill.
                if (dtFrom <= fecha && dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= fecha)
                {
                    // New Row to include in the calibrationResultsEvents table
                    DataRow calibrationResultsEvent = calibrationResultsEvents.NewRow();
                    // Filling the calibrationResultsEvent
                    calibrationResultsEvent.ItemArray = row.ItemArray;

                    // Assigning ItemArray converts each value to the typed column; a value that
                    // cannot be converted throws and the refresh returns null.
                    calibrationResultsEvents.Rows.Add(calibrationResultsEvent);
                }
            }
        }

        #endregion
    }
}
