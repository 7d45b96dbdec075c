/*
 * Gives QuickBooksContactHeaderPair records the shared ObjectDao persistence behaviour and adds
 * nothing of its own.
 */
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksContactHeaderPairDao : ObjectDao<QuickBooksContactHeaderPair>, IQuickBooksContactHeaderPairDao
    {
    }
}
