namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The invoice payments of a QuickBooks Desktop company, through its agent.
    /// </summary>
    public interface IQuickBooksDesktopInvoicePaymentEntityService : IQuickBooksInvoicePaymentEntityService
    {
        void Initialize(QuickBooksDesktopConfig config);
    }
}
