using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the server's projects.
    /// </summary>
    public interface IQuickBooksSyncInfoFloProjectHeaderService : ISyncEntityHeaderService<Guid, ProjectSyncHeader>
    {
    }
}
