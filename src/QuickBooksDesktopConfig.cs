using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The settings of one sync run of a QuickBooks Desktop account: how to reach its agent.
    /// </summary>
    public class QuickBooksDesktopConfig : QuickBooksSyncConfig
    {
        public QuickBooksDesktopAuthDetails QuickBooksDesktopDetails { get; set; }
    }
}
