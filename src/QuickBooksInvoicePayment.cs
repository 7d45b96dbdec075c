using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A QuickBooks payment of an invoice.
    /// </summary>
    public class QuickBooksInvoicePayment : BaseQuickBooksEntity<Payment>
    {
    }
}
