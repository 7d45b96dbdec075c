namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The items of a QuickBooks Desktop company, through its agent.
    /// </summary>
    public interface IQuickBooksInvoiceProductEntityServiceDesktop : IQuickBooksInvoiceProductEntityService
    {
        void Initialize(QuickBooksDesktopConfig config);
    }
}
