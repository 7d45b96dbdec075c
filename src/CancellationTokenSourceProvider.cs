/*
 * Hands out a new CancellationTokenSource on each call and keeps no reference to it.
 */
using System.Threading;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class CancellationTokenSourceProvider : ICancellationTokenSourceProvider
    {
        public CancellationTokenSource GetCancellationTokenSource()
        {
            return new CancellationTokenSource();
        }
    }
}
