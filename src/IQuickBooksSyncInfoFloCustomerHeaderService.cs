using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the server's customers in the synced categories.
    /// </summary>
    public interface IQuickBooksSyncInfoFloCustomerHeaderService : ISyncEntityHeaderService<Guid, InfoFloCustomerSyncHeader>
    {
    }
}
