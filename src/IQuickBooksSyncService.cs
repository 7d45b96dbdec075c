using System;
using System.Threading;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Syncs one QuickBooks account of its edition, when the edition is licensed.
    /// </summary>
    public interface IQuickBooksSyncService
    {
        bool HasLicense();

        void Sync(AccountBase account, IProgress<AsyncRequestProgress> progress = null, CancellationToken token = default(CancellationToken));
    }
}
