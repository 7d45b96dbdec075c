using System;
using System.Collections.Generic;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Starts a sync now, cancels the running one and reads its progress.
    /// </summary>
    public interface IQuickBooksSyncControlService
    {
        event EventHandler BufferedEvent;

        void ForceSync();

        void Cancel();

        (long, IList<AsyncRequestProgress>) GetProgressList(long startId);
    }
}
