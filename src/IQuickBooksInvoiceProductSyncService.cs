namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Syncs server invoice products with QuickBooks items.
    /// </summary>
    public interface IQuickBooksInvoiceProductSyncService : ISyncService
    {
    }
}
