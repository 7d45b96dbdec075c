/*
 * Checks that CustomerTypeCacheService returns Undefined for an unknown id, and that Set returns
 * the previous value, here Undefined, after which Get returns the stored Company.
 */
using System;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class CustomerTypeCacheServiceTests
    {
        [Fact]
        public void CustomerTypeCacheMissIsNeitherContactNorCompany()
        {
            var cache = new CustomerTypeCacheService();
            var id = Guid.NewGuid().ToString();

            Assert.Equal(CustomerType.Undefined, cache.Get(id));
            Assert.Equal(CustomerType.Undefined, cache.Set(id, CustomerType.Company));
            Assert.Equal(CustomerType.Company, cache.Get(id));
        }
    }
}
