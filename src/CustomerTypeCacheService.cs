/*
 * Caches CustomerType values under string keys through the inherited StringCacheService and adds
 * no members of its own.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class CustomerTypeCacheService : StringCacheService<CustomerType>, ICustomerTypeCacheService
    {
    }
}
