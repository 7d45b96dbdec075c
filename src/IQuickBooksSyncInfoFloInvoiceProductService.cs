using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The server's invoice products as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksSyncInfoFloInvoiceProductService : ISyncEntityService<Guid, InvoiceProduct>
    {
    }
}
