using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The server's customers as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksSyncInfoFloCustomerService : ISyncEntityService<Guid, InfoFloCustomer>
    {
    }
}
