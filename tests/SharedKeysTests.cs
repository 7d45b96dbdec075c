using System;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class SharedKeysTests
    {
        [Fact]
        public void OwnerWrittenBySyncServiceIsReadUnderEveryConverterSpelling()
        {
            var owner = Guid.NewGuid();
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, owner);

            Assert.Equal(owner, ContextHeader.GetHeader<Guid>("UserId"));
            Assert.Equal(owner, ContextHeader.GetHeader<Guid>(ContextHeader.InfoFloUserId));
            Assert.Equal(owner, ContextHeader.GetHeader<Guid>(ContextHeaderType.FrameworkUserId.Name));
        }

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
