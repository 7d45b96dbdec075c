using System;
using System.Threading;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Runs one sync step of an account and keeps its outcome.
    /// </summary>
    public interface IQuickBooksEntitySyncService
    {
        SyncConfig GetSyncConfig(AccountBase account, IConfigProvider configProvider, QuickBooksSyncParam syncParam);

        void Sync(AccountBase account, IConfigProvider configProvider, QuickBooksSyncParam syncParam,
            IProgress<AsyncRequestProgress> progress = null, CancellationToken token = default);
    }
}
