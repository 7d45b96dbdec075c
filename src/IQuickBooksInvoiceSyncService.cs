namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Syncs server invoices and estimates with QuickBooks invoices and estimates.
    /// </summary>
    public interface IQuickBooksInvoiceSyncService : ISyncService
    {
    }
}
