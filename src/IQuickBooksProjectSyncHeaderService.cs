namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Pairs server project headers with QuickBooks Desktop job headers.
    /// </summary>
    public interface IQuickBooksProjectSyncHeaderService : ISyncHeaderService<string>
    {
    }
}
