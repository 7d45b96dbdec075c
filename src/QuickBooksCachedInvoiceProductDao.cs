/*
 * Persists cached product records through the generic object DAO, typed to the cached Item entity
 * contract.
 */
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedInvoiceProductDao : ObjectDao<QuickBooksCachedInvoiceProduct>, IQuickbooksCachedEntityDao<QuickBooksCachedInvoiceProduct, Intuit.Ipp.Data.Item>
    {
    }
}
