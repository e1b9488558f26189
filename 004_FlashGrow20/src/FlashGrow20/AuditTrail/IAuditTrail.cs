using System;
using System.Data;

namespace FlashGrow20.AuditTrail
{
    /// <summary>
    /// One report of the audit trail, limited to the dates dtFrom through dtTo.
    /// </summary>
    public interface IAuditTrail
    {
        DateTime dtFrom { get; set; }
        DateTime dtTo { get; set; }
        void UpdateHistory();
        DataTable RefreshDataGrid();
    }
}
