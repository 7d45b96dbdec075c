using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the server's invoice products.
    /// </summary>
    public interface IQuickBooksSyncInfoFloInvoiceProductHeaderService : ISyncEntityHeaderService<Guid, InvoiceProductSyncHeader>
    {
    }
}
