/*
 * Data access for cached invoice payments, adding nothing to the generic DAO and interface it
 * combines.
 */
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedInvoicePaymentDao : ObjectDao<QuickBooksCachedInvoicePayment>,
        IQuickbooksCachedEntityDao<QuickBooksCachedInvoicePayment, Intuit.Ipp.Data.Payment>
    {
    }
}
