namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored links of server projects with QuickBooks Desktop jobs.
    /// </summary>
    public interface IQuickBooksJobHeaderPairRepositoryService : ISyncHeaderIdPairRepositoryService<QuickBooksJobHeaderPair>
    {
    }
}
