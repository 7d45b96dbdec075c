/*
 * Data access for invoice header pairs, with all behavior inherited from ObjectDao.
 */
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksInvoiceHeaderPairDao : ObjectDao<QuickBooksInvoiceHeaderPair>, IQuickBooksInvoiceHeaderPairDao
    {
    }
}
