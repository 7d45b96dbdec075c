/*
 * Declares a provider that hands out cancellation token sources, so callers can cancel running
 * work.
 */
using System.Threading;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Makes cancellation sources.
    /// </summary>
    public interface ICancellationTokenSourceProvider
    {
        CancellationTokenSource GetCancellationTokenSource();
    }
}
