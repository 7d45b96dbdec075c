namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the QuickBooks Desktop jobs.
    /// </summary>
    public interface IQuickBooksSyncJobHeaderService : ISyncEntityHeaderService<string, QuickBooksJobtHeader>
    {
    }
}
