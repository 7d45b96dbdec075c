namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Customer id (as a string) to its kind.
    /// </summary>
    public interface ICustomerTypeCacheService : ICacheService<string, CustomerType>
    {
    }
}
