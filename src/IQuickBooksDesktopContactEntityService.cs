namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The customers of a QuickBooks Desktop company, through its agent.
    /// </summary>
    public interface IQuickBooksDesktopContactEntityService : IQuickBooksContactEntityService
    {
        void Initialize(QuickBooksDesktopConfig config);
    }
}
