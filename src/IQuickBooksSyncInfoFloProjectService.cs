using System;
using PELDEBEX.ServerCluster.Client;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The server's projects as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksSyncInfoFloProjectService : ISyncEntityService<Guid, ProjectLong>
    {
    }
}
