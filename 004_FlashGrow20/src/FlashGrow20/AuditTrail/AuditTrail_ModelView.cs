/*
 * Holds one audit report object per category, keyed by string, and keeps their date window in
 * step. Setting DtFrom or DtTo to a different value copies both limits into every report and
 * raises ReportsUpdated so views can re-query. Report(name) then rebuilds that report's table.
 */
using System.Collections.Generic;
using System.Data;
using System;
using FlashGrow20.Data;
using FlashGrow20.AuditTrail;

namespace FlashGrow20.AuditTrail
{
    internal class AuditTrail_ModelView
    {
        private IStorage storage;

        /// <summary>
        /// The default window runs from one month before construction to one day after it.
        /// </summary>
        private DateTime _dtFrom = DateTime.Now.AddMonths(-1);
        private DateTime _dtTo = DateTime.Now.AddDays(1);
        /// <summary>
        /// Filled by initialize, which the constructor calls. The keys are the names Report
        /// expects.
        /// </summary>
        private Dictionary<string, IAuditTrail> auditItems = new Dictionary<string, IAuditTrail>();

        public event reportsUpdatedEventHandler ReportsUpdated;

        public delegate void reportsUpdatedEventHandler(Dictionary<string, IAuditTrail> report, System.EventArgs e);

        public Dictionary<string, IAuditTrail> AuditItems
        {
            get { return auditItems; }
            set { auditItems = value; }
        }

        public IStorage Storage
        {
            get { return storage; }
            set { storage = value; }
        }

        public DateTime DtFrom
        {
            get { return _dtFrom; }
            set
            {
                // Assigning an equal value does nothing, so setting the same date again neither
                // pushes the limits nor raises the event.
                if (_dtFrom != value)
                {
                    _dtFrom = value;
                    DataLimits_Changed(EventArgs.Empty);
                }
            }
        }
        public DateTime DtTo
        {
            get
            {
                return _dtTo;
            }
            set
            {
                if (_dtTo != value)
                {
                    _dtTo = value;
                    DataLimits_Changed(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reports are created with their own default limits and receive this view's window only
        /// after DtFrom or DtTo changes.
        /// </summary>
        public AuditTrail_ModelView(IStorage storage)
        {
            Storage = storage;
            initialize();
        }


        private void DataLimits_Changed(System.EventArgs e)
        {
            // Both limits are copied each time, whichever one changed.
            foreach (IAuditTrail item in AuditItems.Values)
            {
                item.dtFrom = DtFrom;
                item.dtTo = DtTo;
            }

            if (ReportsUpdated != null)
                ReportsUpdated(AuditItems, e);
        }

        public DataTable Report(string name)
        {
            // An unknown name throws KeyNotFoundException. The result can be null when the
            // report's refresh fails.
            return AuditItems[name].RefreshDataGrid();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so calling this a second time on the same
        /// instance throws ArgumentException. Callers must use the keys exactly as written here,
        /// including sesions.
        /// </summary>
        public void initialize()
        {
            IAuditTrail users = new AuditTrail_Users(Storage);
            auditItems.Add("users", users);
            IAuditTrail methods = new AuditTrail_Methods(Storage);
            auditItems.Add("methods", methods);
            IAuditTrail environment = new AuditTrail_Environment(Storage);
            auditItems.Add("environment", environment);
            IAuditTrail sessions = new AuditTrail_Sessions(Storage);
            auditItems.Add("sesions", sessions);
            IAuditTrail version = new AuditTrail_Versions(Storage);
            auditItems.Add("versions", version);
            IAuditTrail resultsGroup = new AuditTrail_ResultsGroup(Storage);
            auditItems.Add("resultsGroup", resultsGroup);
            IAuditTrail failedLogins = new AuditTrail_FailedLogins(Storage);
            auditItems.Add("failedLogins", failedLogins);
            IAuditTrail calibrationRun = new AuditTrail_CalibrationResults(Storage);
            auditItems.Add("calibrationRun", calibrationRun);
        }
    }
}
