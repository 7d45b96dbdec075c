using System.Collections.Generic;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class QuickBooksCustomerMappingDaoTests
    {
        [Fact]
        public void MissingFileGivesEmptyList_SavedMappingsAreReadBack()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.File("data/QuickBooksCustomerMapping.json");
                Assert.Empty(new QuickBooksCustomerMappingDao(file).Get());

                var mapping = new QuickBooksCustomerMapping { MappingType = CustomerMappingType.Project };
                mapping.InfoFloFieldPropertyDictionary["Budget"] = new FieldProperty { FieldName = "Budget", IsCustomField = true };
                mapping.QuickBooksFieldMappingDictionary["1"] = new QuickBooksFieldMapping { InfoFloValues = "{Budget}", QuickBooksDataFormat = "^(.*)$" };
                new QuickBooksCustomerMappingDao(file).SaveOrUpdate(new List<QuickBooksCustomerMapping> { mapping });

                var read = Assert.Single(new QuickBooksCustomerMappingDao(file).Get());
                Assert.Equal(CustomerMappingType.Project, read.MappingType);
                Assert.True(read.InfoFloFieldPropertyDictionary["Budget"].IsCustomField);
                Assert.Equal("^(.*)$", read.QuickBooksFieldMappingDictionary["1"].QuickBooksDataFormat);
            }
        }
    }
}
