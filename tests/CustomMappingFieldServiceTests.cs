/*
 * Checks one custom field mapping between two plain classes in both directions. A server first and
 * last name are joined into the QuickBooks display name, and a display name is split back into the
 * two.
 */
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class CustomMappingFieldServiceTests
    {
        public class Person
        {
            public string FirstName { get; set; }

            public string LastName { get; set; }
        }

        public class Customer
        {
            public string DisplayName { get; set; }
        }

        private static QuickBooksCustomerMapping NameMapping()
        {
            var mapping = new QuickBooksCustomerMapping();
            mapping.InfoFloFieldPropertyDictionary["First"] = new FieldProperty { FieldPropertyName = "FirstName" };
            mapping.InfoFloFieldPropertyDictionary["Last"] = new FieldProperty { FieldPropertyName = "LastName" };
            mapping.QuickBooksFieldPropertyDictionary["Name"] = new FieldProperty { FieldPropertyName = "DisplayName" };
            // Toward QuickBooks, "{First} {Last}" joins the two values with a space. Back to the
            // server, InfoFloDataFormat splits at the first space. For "Jane van Doe", (\S+) gives
            // "Jane" to First and the rest, "van Doe", goes to Last, in the order of
            // InfoFloProperties.
            mapping.QuickBooksFieldMappingDictionary["name"] = new QuickBooksFieldMapping
            {
                InfoFloValues = "{First} {Last}",
                QuickBooksProperties = "{Name}",
                QuickBooksDataFormat = "^(.*)$",
                QuickBooksValues = "{Name}",
                InfoFloProperties = "{First}{Last}",
                InfoFloDataFormat = @"^(\S+) (.*)$"
            };
            return mapping;
        }

        [Fact]
        public void MappedFieldIsTranslatedEachWay()
        {
            var service = new CustomMappingFieldServiceFactory().CreateCustomMappingFieldService(null, null, null, null);

            var customer = new Customer();
            // The apostrophe and the ampersand in the last name pass into the joined display name
            // unchanged.
            service.TranslateFromInfoFloToExternal(new Person { FirstName = "Sean", LastName = "O'Brien & Co" }, customer, NameMapping());
            Assert.Equal("Sean O'Brien & Co", customer.DisplayName);

            var person = new Person();
            service.TranslateFromExternalToInfoFlo(new Customer { DisplayName = "Jane van Doe" }, person, NameMapping());
            Assert.Equal("Jane", person.FirstName);
            Assert.Equal("van Doe", person.LastName);
        }
    }
}
