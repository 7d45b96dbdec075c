using System.Collections.Specialized;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Builds the program's objects with plain new; the settings are read here and nowhere else.
    /// </summary>
    public class QuickBooksComposition
    {
        public QuickBooksComposition(NameValueCollection settings)
        {
            Access.DatabaseFile = settings["DatabaseFile"];

            // ---------- CRM services over the store ----------
            var projectDao = new ObjectDao<ProjectLong>();
            ContactService = new ContactService(new ObjectDao<ContactLong>());
            CompanyService = new CompanyService(new ObjectDao<CompanyLong>());
            ProjectService = new ProjectService(projectDao);
            EntityRelationService = new EntityRelationService(projectDao);
            CategoryService = new CategoryService(new ObjectDao<Category>());
            var invoiceToCompanyDao = new InvoiceToCompanyDao();
            var invoiceToContactDao = new InvoiceToContactDao();
            InvoiceBaseService = new InvoiceBaseService(new ObjectDao<Invoice>(), new ObjectDao<Estimate>(), invoiceToCompanyDao, invoiceToContactDao);

            // ---------- customers: one type cache, one category service ----------
            CustomerTypeCacheService = new CustomerTypeCacheService();
            QuickBooksContactCategoryService = new QuickBooksContactCategoryService(CategoryService);
            InfoFloCustomerService = new InfoFloCustomerService(
                new InfoFloCustomContactService(ContactService, CompanyService, CompanyService, EntityRelationService),
                new InfoFloCustomCompanyService(CompanyService, CompanyService),
                CustomerTypeCacheService,
                new InvoiceCustomerTypeChangeMessageService(InvoiceBaseService, invoiceToCompanyDao, invoiceToContactDao),
                new ProjectCustomerTypeChangeMessageService(ProjectService, EntityRelationService));
            InfoFloCustomerSyncHeaderService = new InfoFloCustomerSyncHeaderService(CompanyService, ContactService, CustomerTypeCacheService);
        }

        /// <summary>
        /// Contacts, and their sync headers.
        /// </summary>
        public ContactService ContactService { get; }

        /// <summary>
        /// Companies, their lookups by id and name, and their sync headers.
        /// </summary>
        public CompanyService CompanyService { get; }

        /// <summary>
        /// Projects, and their sync headers.
        /// </summary>
        public ProjectService ProjectService { get; }

        public EntityRelationService EntityRelationService { get; }

        public CategoryService CategoryService { get; }

        /// <summary>
        /// Invoices and estimates, and their sync headers.
        /// </summary>
        public InvoiceBaseService InvoiceBaseService { get; }

        public CustomerTypeCacheService CustomerTypeCacheService { get; }

        public QuickBooksContactCategoryService QuickBooksContactCategoryService { get; }

        public InfoFloCustomerService InfoFloCustomerService { get; }

        public InfoFloCustomerSyncHeaderService InfoFloCustomerSyncHeaderService { get; }
    }
}
