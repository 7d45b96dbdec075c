namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The invoices and estimates of a QuickBooks Desktop company, through its agent.
    /// </summary>
    public interface IQuickBooksDesktopInvoiceEntityService : IQuickBooksInvoiceEntityService
    {
        void Initialize(QuickBooksDesktopConfig config);
    }
}
