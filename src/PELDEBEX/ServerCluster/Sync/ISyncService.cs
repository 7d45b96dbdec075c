using System;
using System.Threading;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Syncs one kind of record between the server and an external system.
    /// </summary>
    public interface ISyncService
    {
        SyncResult Sync(SyncConfig syncConfig, IProgress<AsyncRequestProgress> progress = null, CancellationToken token = default);
    }
}
