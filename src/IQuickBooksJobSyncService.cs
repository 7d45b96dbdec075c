namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Syncs server projects with QuickBooks Desktop jobs.
    /// </summary>
    public interface IQuickBooksJobSyncService : ISyncService
    {
    }
}
