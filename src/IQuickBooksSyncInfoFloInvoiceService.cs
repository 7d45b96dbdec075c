using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The server's invoices and estimates as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksSyncInfoFloInvoiceService : ISyncEntityService<Guid, InvoiceBase>
    {
    }
}
