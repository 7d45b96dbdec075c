namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A QuickBooks Desktop job.
    /// </summary>
    public class QuickBooksJob : BaseQuickBooksEntity<QuickBooksJobAgent>
    {
    }
}
