using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks.Tests
{
    public class CrmServiceTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly Guid _userId = Guid.NewGuid();

        public CrmServiceTests()
        {
            Access.DatabaseFile = _file;
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void TermsAreUpsertedByNameIgnoringCase()
        {
            var termDao = new ObjectDao<InvoiceTerm>();
            IInvoiceTermService service = new InvoiceLookupService(null, null, null, null, null, termDao);
            service.Update(new UpdateBag<InvoiceTerm> { new InvoiceTerm { Name = "Net 30", DueDay = 30 } });

            IList<InvoiceTerm> written = service.Update(new UpdateBag<InvoiceTerm>
            {
                new InvoiceTerm { Name = "NET 30", DueDay = 31 },
                new InvoiceTerm { Name = "Net 10", DueDay = 10 }
            });

            Assert.Equal(new[] { "NET 30", "Net 10" }, written.Select(t => t.Name));
            Assert.Equal(new[] { 10, 31 }, service.LoadAll(new PageSortFilter()).Data.Select(t => t.DueDay).OrderBy(d => d));
        }

        [Fact]
        public void CompanyComesBackWhole()
        {
            var service = new CompanyService(new ObjectDao<CompanyLong>());
            var company = new CompanyLong
            {
                Company = new Entity.Company { CompanyName = "Acme", OwnerId = _userId },
                PhoneNumbers = new List<PhoneNumber> { new PhoneNumber { CountryCode = "1", AreaCode = "212", LocalNumber = "5550100" } },
                PostAddresses = new List<PostAddress> { new PostAddress { City = "Springfield" } },
                Extension = new CompanyExtension()
            };
            company.Extension.Extensions["Colour"] = new List<string> { "Red" };
            Guid id = service.Save(company).Company.Id;

            CompanyLong loaded = service.Get(id);

            Assert.Equal("Acme", loaded.Name);
            Assert.Equal("+1 212 5550100", loaded.PhoneNumbers.Single().ToString());
            Assert.Equal("Springfield", loaded.PostAddresses.Single().City);
            Assert.Equal(new[] { "Red" }, (IList<string>)loaded.Extension.Extensions["Colour"]);
            Assert.Null(loaded.Extension.Extensions["Size"]);
            Assert.Empty(loaded.BusinessEntities);
            Assert.Equal(id, ((ICompanyDao)service).Get(id).Id);
            Assert.Equal(id, service.GetByName("Acme").Id);
        }

        [Fact]
        public void InvoiceLinksFollowTheInvoicesCustomer()
        {
            var links = new InvoiceToCompanyDao();
            var service = new InvoiceBaseService(new ObjectDao<Invoice>(), new ObjectDao<Estimate>(), links, new InvoiceToContactDao());
            Guid first = Guid.NewGuid();
            Guid second = Guid.NewGuid();
            InvoiceBase estimate = service.Save(new Estimate { CompanyId = first });

            estimate.CompanyId = second;
            service.Update(estimate);

            Assert.IsType<Estimate>(service.Get(estimate.Id));
            Assert.Equal(new[] { second }, links.GetQuery().Where(l => l.InvoiceId == estimate.Id).Select(l => l.CompanyId));
            service.Delete(estimate.Id);
            Assert.Empty(links.GetQuery());
        }
    }
}
