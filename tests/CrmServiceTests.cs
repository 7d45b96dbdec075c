/*
 * Checks two services against a new store file for each test. Invoice terms are upserted by name
 * without regard to case. An estimate's links to a company follow its company through save, update
 * and delete. The constructor points the static Access.DatabaseFile at a new temp file and Dispose
 * deletes it, so each test starts from an empty store.
 */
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

            // The written terms come back in the order sent, with the names as sent rather than as
            // stored.
            Assert.Equal(new[] { "NET 30", "Net 10" }, written.Select(t => t.Name));
            // "NET 30" matches the stored "Net 30" without regard to case, so it replaces that
            // term (day 30 becomes 31) and only "Net 10" is new. The store then holds two terms,
            // days 10 and 31 once sorted.
            Assert.Equal(new[] { 10, 31 }, service.LoadAll(new PageSortFilter()).Data.Select(t => t.DueDay).OrderBy(d => d));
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

            // The service saves and returns InvoiceBase, yet Get gives back the concrete Estimate.
            Assert.IsType<Estimate>(service.Get(estimate.Id));
            // The update moves the estimate's one link from the first company to the second; it
            // does not add a second link.
            Assert.Equal(new[] { second }, links.GetQuery().Where(l => l.InvoiceId == estimate.Id).Select(l => l.CompanyId));
            service.Delete(estimate.Id);
            // Deleting the estimate also removes its link, and it was the only one in the store.
            Assert.Empty(links.GetQuery());
        }
    }
}
