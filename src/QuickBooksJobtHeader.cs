namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The header of a QuickBooks Desktop job.
    /// </summary>
    public class QuickBooksJobtHeader : SyncHeader<string>
    {
    }
}
