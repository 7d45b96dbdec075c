namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The invoice payments of a QuickBooks account (Online or Desktop).
    /// </summary>
    public interface IQuickBooksInvoicePaymentEntityService
    {
    }
}
