/*
 * Binds cached invoices to the generic object DAO and the cache-DAO interface, adding no members.
 */
using PELDEBEX.ServerCluster.Object;


namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedInvoiceDao : ObjectDao<QuickBooksCachedInvoice>, IQuickbooksCachedEntityDao<QuickBooksCachedInvoice, Intuit.Ipp.Data.Invoice>
    {

    }
}
