namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored link of a server contact or company with a QuickBooks customer.
    /// </summary>
    public class QuickBooksContactHeaderPair : QuickBooksEntityHeaderPair
    {
    }
}
