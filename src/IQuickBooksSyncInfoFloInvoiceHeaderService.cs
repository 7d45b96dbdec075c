using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the server's invoices and estimates.
    /// </summary>
    public interface IQuickBooksSyncInfoFloInvoiceHeaderService : ISyncEntityHeaderService<Guid, InvoiceSyncHeader>
    {
    }
}
