namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The QuickBooks customers as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksCustomerService : ISyncEntityService<string, QuickBooksCustomer>
    {
    }
}
