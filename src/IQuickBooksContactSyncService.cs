namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Syncs server contacts and companies with QuickBooks customers.
    /// </summary>
    public interface IQuickBooksContactSyncService : ISyncService
    {
    }
}
