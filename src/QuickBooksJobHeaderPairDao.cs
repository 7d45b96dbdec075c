/*
 * Data access for QuickBooksJobHeaderPair records, with all behaviour inherited from ObjectDao.
 */
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksJobHeaderPairDao : ObjectDao<QuickBooksJobHeaderPair>, IQuickBooksJobHeaderPairDao
    {
    }
}
