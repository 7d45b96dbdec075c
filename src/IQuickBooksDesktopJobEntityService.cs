namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The jobs of a QuickBooks Desktop company, through its agent.
    /// </summary>
    public interface IQuickBooksDesktopJobEntityService : IQuickBooksJobEntityService
    {
        void Initialize(QuickBooksDesktopConfig config);
    }
}
