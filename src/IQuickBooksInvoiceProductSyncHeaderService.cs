namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Pairs server invoice product headers with QuickBooks item headers.
    /// </summary>
    public interface IQuickBooksInvoiceProductSyncHeaderService : ISyncHeaderService<string>
    {
    }
}
