namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored link of a server project with a QuickBooks Desktop job.
    /// </summary>
    public class QuickBooksJobHeaderPair : QuickBooksEntityHeaderPair
    {
    }
}
