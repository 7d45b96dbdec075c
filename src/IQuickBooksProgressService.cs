using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Collects progress reports, each with an increasing id, for readers that poll.
    /// </summary>
    public interface IQuickBooksProgressService<T> : IProgress<T>
    {
        (long idOffset, IList<T>) GetProgressList(long startId);

        void ClearProgressList();
    }
}
