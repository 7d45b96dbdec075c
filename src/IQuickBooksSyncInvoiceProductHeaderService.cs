namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the QuickBooks items.
    /// </summary>
    public interface IQuickBooksSyncInvoiceProductHeaderService : ISyncEntityHeaderService<string, QuickBooksInvoiceProductSyncHeader>
    {
    }
}
