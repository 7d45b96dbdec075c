namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Pairs server customer headers with QuickBooks customer headers.
    /// </summary>
    public interface IQuickBooksContactSyncHeaderService : ISyncHeaderService<string>
    {
    }
}
