namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Pairs server invoice headers with QuickBooks invoice headers.
    /// </summary>
    public interface IQuickBooksInvoiceSyncHeaderService : ISyncHeaderService<string>
    {
    }
}
