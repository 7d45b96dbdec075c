namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The QuickBooks Desktop jobs as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksSyncJobService : ISyncEntityService<string, QuickBooksJob>
    {
    }
}
