/*
 * Data-access object for invoice-product header pairs; every behavior comes from the generic
 * ObjectDao base.
 */
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksInvoiceProductHeaderPairDao : ObjectDao<QuickBooksInvoiceProductHeaderPair>, IQuickBooksInvoiceProductHeaderPairDao
    {
        public QuickBooksInvoiceProductHeaderPairDao() { }
    }
}
