namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the QuickBooks customers.
    /// </summary>
    public interface IQuickBooksCustomerHeaderService : ISyncEntityHeaderService<string, QuickBooksContactHeader>
    {
    }
}
