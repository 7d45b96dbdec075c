namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The sync worker as the control service sees it.
    /// </summary>
    public interface IQuickBooksSyncMonitor
    {
        void Cancel();
    }
}
