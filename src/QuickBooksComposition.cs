/*
 * Builds the QuickBooks sync object graph once, in dependency order: three settings go into
 * process-wide statics, then come the CRM store services, the QuickBooks Online token and entity
 * services, one sync service per entity and edition, and finally the edition sync services, the
 * monitor and the control service. Each entity sync service has one shape: a converter, an InfoFlo
 * side, a QuickBooks side, and a header service joining InfoFlo headers, QuickBooks headers and an
 * id-pair store. Converters, InfoFlo-side services and several DAOs are shared by both editions.
 * Nothing runs here; the caller starts Monitor, and control-service buffered events reach the
 * monitor's Run.
 */
using System.Collections.Specialized;
using System.IO;
using Intuit.Ipp.Core;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync.Impl;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Builds the sync module's object graph with plain constructors from the start program's settings,
    /// the one place settings are read. Each service below is one shared instance.
    /// </summary>
    public class QuickBooksComposition
    {
        /// <summary>
        /// Settings are read by key, and a missing key gives null; a null DataFolder makes the
        /// first Path.Combine below throw ArgumentNullException, so construction fails before any
        /// file-backed service exists.
        /// </summary>
        public QuickBooksComposition(NameValueCollection settings)
        {
            // These three assignments set static state shared by the whole process. They come
            // first so that anything built below that reads them already sees the configured
            // values; a second composition would overwrite them for every earlier instance too.
            Access.DatabaseFile = settings["DatabaseFile"];
            ServiceContext.LocalStoreRoot = settings["QuickBooksOnlineStoreRoot"];
            QuickBooksOauth2Broker.TokenUrl = settings["QuickBooksOAuthTokenUrl"];
            // All JSON files of the module live under this folder, and both edition config
            // providers are given the same QuickBooksSyncResult.json path.
            string dataFolder = settings["DataFolder"];

            // ---------- CRM services over the store ----------
            var projectDao = new ObjectDao<ProjectLong>();
            ContactService = new ContactService(new ObjectDao<ContactLong>());
            CompanyService = new CompanyService(new ObjectDao<CompanyLong>());
            // ProjectService and EntityRelationService share one project DAO instance.
            ProjectService = new ProjectService(projectDao);
            EntityRelationService = new EntityRelationService(projectDao);
            CategoryService = new CategoryService(new ObjectDao<Category>());
            // These two DAOs are shared with the invoice customer-type change message service
            // below, so both read and write through the same instances.
            var invoiceToCompanyDao = new InvoiceToCompanyDao();
            var invoiceToContactDao = new InvoiceToContactDao();
            InvoiceBaseService = new InvoiceBaseService(new ObjectDao<Invoice>(), new ObjectDao<Estimate>(), invoiceToCompanyDao, invoiceToContactDao);

            // ---------- customers: one type cache, one category service ----------
            CustomerTypeCacheService = new CustomerTypeCacheService();
            // The contact category service wraps CategoryService and is reused by both InfoFlo
            // customer sync services built below.
            QuickBooksContactCategoryService = new QuickBooksContactCategoryService(CategoryService);
            // CompanyService fills two parameters of each custom service. The same
            // CustomerTypeCacheService instance also goes to the customer sync header service, so
            // type lookups go through one cache.
            InfoFloCustomerService = new InfoFloCustomerService(
                new InfoFloCustomContactService(ContactService, CompanyService, CompanyService, EntityRelationService),
                new InfoFloCustomCompanyService(CompanyService, CompanyService),
                CustomerTypeCacheService,
                new InvoiceCustomerTypeChangeMessageService(InvoiceBaseService, invoiceToCompanyDao, invoiceToContactDao),
                new ProjectCustomerTypeChangeMessageService(ProjectService, EntityRelationService));
            // Shares the customer type cache with InfoFloCustomerService and reads both the
            // company and the contact services.
            InfoFloCustomerSyncHeaderService = new InfoFloCustomerSyncHeaderService(CompanyService, ContactService, CustomerTypeCacheService);

            // ---------- QuickBooks Online: tokens, caches, one instance of each entity service ----------
            LocalAppSettingsDao = new LocalAppSettingsDao(settings);
            // AccountService below gets its own ObjectDao<QuickBooksOnlineToken> rather than this
            // one.
            TokenService = new QuickBooksOnlineTokenService(new ObjectDao<QuickBooksOnlineToken>());
            // Cache-time settings are kept in a JSON file under the data folder and passed to the
            // five Online entity services that keep a cached-row service.
            CacheTimeConfigService = new QuickBooksCacheTimeConfigService(Path.Combine(dataFolder, "QuickBooksCacheTime.json"));
            // Every QuickBooks Online entity service receives this provider, which is built from
            // the app settings DAO and the token service.
            DataServiceProvider = new QuickBooksDataServiceProvider(LocalAppSettingsDao, TokenService);

            // The Online entity services take the cache-time config and the cached-row service in
            // differing argument orders, so match each constructor when editing.
            OnlineContactEntityService = new QuickBooksOnlineContactEntityService(DataServiceProvider, CacheTimeConfigService,
                new QuickBooksCachedContactService(new QuickBooksCachedContactDao()));
            OnlineRealInvoiceEntityService = new QuickBooksOnlineRealInvoiceEntityService(DataServiceProvider,
                new QuickBooksCachedInvoiceService(new QuickBooksCachedInvoiceDao()), CacheTimeConfigService);
            OnlineEstimateEntityService = new QuickBooksOnlineEstimateEntityService(DataServiceProvider,
                new QuickBooksCachedEstimateService(new QuickBooksCachedEstimateDao()), CacheTimeConfigService);
            OnlineInvoicePaymentEntityService = new QuickBooksOnlineInvoicePaymentEntityService(DataServiceProvider, CacheTimeConfigService,
                new QuickBooksCachedInvoicePaymentService(new QuickBooksCachedInvoicePaymentDao()));
            OnlineInvoiceProductEntityService = new QuickBooksOnlineInvoiceProductEntityService(DataServiceProvider, CacheTimeConfigService,
                new QuickBooksCachedInvoiceProductService(new QuickBooksCachedInvoiceProductDao()));
            // Built from the payment, estimate and real-invoice services, so it must stay after
            // them: reading those get-only properties before they are assigned would pass null
            // without a compile error.
            OnlineInvoiceEntityService = new QuickBooksOnlineInvoiceEntityService(DataServiceProvider,
                OnlineInvoicePaymentEntityService, OnlineEstimateEntityService, OnlineRealInvoiceEntityService);

            // ---------- sync steps: accounts, options, mappings, last results ----------
            AccountService = new AccountService(new ObjectDao<QuickBooksOnlineAccount>(), new ObjectDao<QuickBooksDesktopAccount>(), new ObjectDao<QuickBooksOnlineToken>());
            // Fills two parameters of the contact converter and one of the job converter.
            MetaService = new MetaService(new ObjectDao<ContactMeta>(), new ObjectDao<CompanyMeta>(), new ObjectDao<ProjectMeta>());
            // One server-setting DAO is shared by the contact converter, the customer header
            // services and the Desktop contact and job entity services.
            var serverSettingDao = new ServerSettingDao();
            QuickBooksConfigService = new QuickBooksConfigService(Path.Combine(dataFolder, "QuickBooksConfig.json"));
            // One mapping DAO over this file serves both the contact converter and the job
            // converter.
            QuickBooksCustomerMappingDao = new QuickBooksCustomerMappingDao(Path.Combine(dataFolder, "QuickBooksCustomerMapping.json"));
            // This entity sync service and the param provider below are passed to both edition
            // sync services.
            QuickBooksEntitySyncService = new QuickBooksEntitySyncService();
            QuickBooksSyncParamProvider = new QuickBooksSyncParamProvider();
            OnlineConfigProvider = new QuickBooksOnlineConfigProvider(LocalAppSettingsDao, Path.Combine(dataFolder, "QuickBooksSyncResult.json"));

            // ---------- customers, QuickBooks Online ----------
            OnlineContactHeaderPairRepositoryService = new QuickBooksOnlineContactHeaderPairRepositoryService(new QuickBooksContactHeaderPairDao());
            // One converter serves both editions' contact sync services and their customer
            // services; it gets a fresh CustomMappingFieldServiceFactory, as does the job
            // converter.
            ContactConverter = new QuickBooksContactConverter(MetaService, MetaService, QuickBooksCustomerMappingDao, new CustomMappingFieldServiceFactory(),
                CompanyService, QuickBooksConfigService, InfoFloCustomerService, serverSettingDao);
            // The InfoFlo-side customer service and header service are built once and reused by
            // both contact sync services.
            var syncInfoFloCustomerService = new QuickBooksSyncInfoFloCustomerService(InfoFloCustomerService, QuickBooksContactCategoryService);
            var syncInfoFloCustomerHeaderService = new QuickBooksSyncInfoFloCustomerHeaderService(InfoFloCustomerSyncHeaderService,
                QuickBooksConfigService, QuickBooksContactCategoryService, serverSettingDao);
            // The Online customer side and the Online header side both go through the same
            // OnlineContactEntityService instance.
            OnlineContactSyncService = new QuickBooksContactSyncService(ContactConverter, syncInfoFloCustomerService,
                new QuickBooksOnlineCustomerService(ContactConverter, OnlineContactEntityService),
                new QuickBooksContactSyncHeaderService(syncInfoFloCustomerHeaderService,
                    new QuickBooksOnlineCustomerHeaderService(OnlineContactEntityService, QuickBooksConfigService, serverSettingDao),
                    new QuickBooksContactSyncHeaderIdPairService(OnlineContactHeaderPairRepositoryService)));

            // ---------- customers, QuickBooks Desktop ----------
            var httpClientFactory = new HttpClientFactory();
            DesktopConfigProvider = new QuickBooksDesktopConfigProvider(Path.Combine(dataFolder, "QuickBooksSyncResult.json"));
            // Each contact pair repository wraps its own new QuickBooksContactHeaderPairDao,
            // unlike products and invoices, where one pair DAO sits behind both editions.
            DesktopContactHeaderPairRepositoryService = new QuickBooksDesktopContactHeaderPairRepositoryService(new QuickBooksContactHeaderPairDao());
            // One Desktop contact entity service feeds the customer service, the header service
            // and the entity service factory.
            var desktopContactEntityService = new QuickBooksDesktopContactEntityService(httpClientFactory, serverSettingDao);
            DesktopContactSyncService = new QuickBooksContactSyncService(ContactConverter, syncInfoFloCustomerService,
                new QuickBooksDesktopCustomerService(ContactConverter, desktopContactEntityService),
                new QuickBooksContactSyncHeaderService(syncInfoFloCustomerHeaderService,
                    new QuickBooksDesktopCustomerHeaderService(desktopContactEntityService, QuickBooksConfigService, serverSettingDao),
                    new QuickBooksContactSyncHeaderIdPairService(DesktopContactHeaderPairRepositoryService)));

            // ---------- jobs, QuickBooks Desktop (jobs exist only there) ----------
            DesktopJobHeaderPairRepositoryService = new QuickBooksDesktopJobHeaderPairRepositoryService(new QuickBooksJobHeaderPairDao());
            var desktopJobEntityService = new QuickBooksDesktopJobEntityService(httpClientFactory, serverSettingDao);
            // The job converter reads the Desktop contact pair repository, so it must be built
            // after that repository is assigned.
            DesktopJobSyncService = new QuickBooksJobSyncService(
                new QuickBooksJobConverter(DesktopContactHeaderPairRepositoryService, InfoFloCustomerService, MetaService,
                    new ProjectTypeService(new ObjectDao<ProjectType>()), QuickBooksCustomerMappingDao, new CustomMappingFieldServiceFactory()),
                new QuickBooksSyncInfoFloProjectService(ProjectService),
                new QuickBooksDesktopSyncJobService(desktopJobEntityService),
                new QuickBooksProjectSyncHeaderService(new QuickBooksSyncInfoFloProjectHeaderService(ProjectService),
                    new QuickBooksDesktokSyncJobHeaderService(desktopJobEntityService),
                    new QuickBooksJobSyncHeaderIdPairService(DesktopJobHeaderPairRepositoryService)));

            // ---------- QuickBooks Desktop: one entity service each (contact and job above); the factory over both editions ----------
            var desktopInvoiceProductEntityService = new QuickBooksDesktopInvoiceProductEntityService(httpClientFactory);
            var desktopInvoiceEntityService = new QuickBooksDesktopInvoiceEntityService(httpClientFactory);
            // The Desktop payment entity service is created inline, so only the factory holds it.
            // The factory must exist before the product and invoice converters that take it.
            EntityServiceFactory = new QuickBooksEntityServiceFactory(OnlineContactEntityService, OnlineInvoiceEntityService, OnlineInvoiceProductEntityService,
                desktopContactEntityService, desktopInvoiceEntityService,
                desktopInvoiceProductEntityService, OnlineInvoicePaymentEntityService, new QuickBooksDesktopInvoicePaymentEntityService(httpClientFactory),
                desktopJobEntityService);

            // ---------- invoice products, QuickBooks Online/Desktop: one converter and server side, a pair store per edition ----------
            InvoiceProductService = new InvoiceProductService(new ObjectDao<InvoiceProduct>());
            // Built over the entity service factory and shared by both product sync services; the
            // InfoFlo product service and header service below are likewise shared.
            var productConverter = new QuickBooksInvoiceProductConverter(EntityServiceFactory);
            var syncInfoFloProductService = new QuickBooksSyncInfoFloInvoiceProductService(InvoiceProductService);
            var syncInfoFloProductHeaderService = new QuickBooksSyncInfoFloInvoiceProductHeaderService(InvoiceProductService);
            // One pair DAO sits behind both product pair repositories, which are exposed as
            // properties.
            var productPairDao = new QuickBooksInvoiceProductHeaderPairDao();
            OnlineInvoiceProductHeaderPairRepositoryService = new QuickBooksOnlineInvoiceProductHeaderPairRepositoryService(productPairDao);
            DesktopInvoiceProductHeaderPairRepositoryService = new QuickBooksDesktopInvoiceProductHeaderPairRepositoryService(productPairDao);
            OnlineInvoiceProductSyncService = new QuickBooksInvoiceProductSyncService(productConverter, syncInfoFloProductService,
                new QuickBooksOnlineSyncInvoiceProductService(OnlineInvoiceProductEntityService),
                new QuickBooksInvoiceProductSyncHeaderService(syncInfoFloProductHeaderService,
                    new QuickBooksOnlineSyncInvoiceProductHeaderService(OnlineInvoiceProductEntityService),
                    new QuickBooksInvoiceProductSyncHeaderIdPairService(OnlineInvoiceProductHeaderPairRepositoryService)));
            DesktopInvoiceProductSyncService = new QuickBooksInvoiceProductSyncService(productConverter, syncInfoFloProductService,
                new QuickBooksDesktopSyncInvoiceProductService(desktopInvoiceProductEntityService),
                new QuickBooksInvoiceProductSyncHeaderService(syncInfoFloProductHeaderService,
                    new QuickBooksDesktopSyncInvoiceProductHeaderService(desktopInvoiceProductEntityService),
                    new QuickBooksInvoiceProductSyncHeaderIdPairService(DesktopInvoiceProductHeaderPairRepositoryService)));

            // ---------- invoices and estimates, QuickBooks Desktop/Online ----------
            var invoiceLookupService = new InvoiceLookupService(new ObjectDao<Tax>(), new ObjectDao<Property.Currency>(), new ObjectDao<InvoiceStatus>(),
                new ObjectDao<InvoicePaymentMethod>(), new ObjectDao<InvoiceDiscount>(), new ObjectDao<InvoiceTerm>());
            // The lookup service fills six parameters, and both editions' contact pair
            // repositories are passed, so one converter serves Online and Desktop invoice sync.
            var invoiceConverter = new QuickBooksInvoiceConverter(OnlineContactHeaderPairRepositoryService, DesktopContactHeaderPairRepositoryService,
                InfoFloCustomerService, CompanyService, invoiceLookupService, invoiceLookupService, invoiceLookupService, invoiceLookupService,
                invoiceLookupService, invoiceLookupService, EntityServiceFactory);
            var syncInfoFloInvoiceService = new QuickBooksSyncInfoFloInvoiceService(InvoiceBaseService);
            var syncInfoFloInvoiceHeaderService = new QuickBooksSyncInfoFloInvoiceHeaderService(InvoiceBaseService);
            // One invoice pair DAO backs both editions; their repository services are created
            // inline and not exposed as properties.
            var invoicePairDao = new QuickBooksInvoiceHeaderPairDao();
            // The Online invoice side also takes the payment entity service, while the Desktop
            // side built next takes only its invoice entity service.
            OnlineInvoiceSyncService = new QuickBooksInvoiceSyncService(invoiceConverter, syncInfoFloInvoiceService,
                new QuickBooksOnlineSyncInvoiceService(OnlineInvoiceEntityService, OnlineInvoicePaymentEntityService),
                new QuickBooksInvoiceSyncHeaderService(syncInfoFloInvoiceHeaderService, new QuickBooksOnlineSyncInvoiceHeaderService(OnlineInvoiceEntityService),
                    new QuickBooksInvoiceSyncHeaderIdPairService(new QuickBooksOnlineInvoiceHeaderPairRepositoryService(invoicePairDao))));
            DesktopInvoiceSyncService = new QuickBooksInvoiceSyncService(invoiceConverter, syncInfoFloInvoiceService,
                new QuickBooksDesktopSyncInvoiceService(desktopInvoiceEntityService),
                new QuickBooksInvoiceSyncHeaderService(syncInfoFloInvoiceHeaderService, new QuickBooksDesktopSyncInvoiceHeaderService(desktopInvoiceEntityService),
                    new QuickBooksInvoiceSyncHeaderIdPairService(new QuickBooksDesktopInvoiceHeaderPairRepositoryService(invoicePairDao))));

            // ---------- monitor and control: one progress list, written by the monitor, read by the control service ----------
            LicenseProxy = new LicenseProxy();
            ProgressService = new QuickBooksSyncProgressService();
            // The Online sync service also receives the five Online entity services directly,
            // besides the per-entity sync services.
            OnlineSyncService = new QuickBooksOnlineSyncService(OnlineConfigProvider, OnlineContactSyncService, OnlineInvoiceSyncService,
                OnlineInvoiceProductSyncService, LicenseProxy, QuickBooksEntitySyncService, QuickBooksSyncParamProvider, OnlineContactEntityService,
                OnlineRealInvoiceEntityService, OnlineEstimateEntityService, OnlineInvoicePaymentEntityService, OnlineInvoiceProductEntityService);
            // Unlike the Online one, this takes the job sync service and no entity services.
            DesktopSyncService = new QuickBooksDesktopSyncService(DesktopConfigProvider, DesktopContactSyncService, DesktopInvoiceSyncService,
                DesktopInvoiceProductSyncService, DesktopJobSyncService, LicenseProxy, QuickBooksEntitySyncService, QuickBooksSyncParamProvider);
            // The monitor gets the account service and both edition sync services; Program starts
            // and stops it.
            Monitor = new QuickBooksSyncMonitor(AccountService, OnlineSyncService, DesktopSyncService, ProgressService);
            // Takes the progress service and the monitor, so it must follow both.
            ControlService = new QuickBooksSyncControlService(ProgressService, Monitor);
            // The handler reads Monitor and casts it to IBufferedEventTarget each time the event
            // fires, so the cast is checked then, not at construction.
            ControlService.BufferedEvent += (sender, e) => ((IBufferedEventTarget)Monitor).Run();
        }

        public ContactService ContactService { get; }

        public CompanyService CompanyService { get; }

        public ProjectService ProjectService { get; }

        public EntityRelationService EntityRelationService { get; }

        public CategoryService CategoryService { get; }

        public InvoiceBaseService InvoiceBaseService { get; }

        public CustomerTypeCacheService CustomerTypeCacheService { get; }

        public QuickBooksContactCategoryService QuickBooksContactCategoryService { get; }

        public InfoFloCustomerService InfoFloCustomerService { get; }

        public InfoFloCustomerSyncHeaderService InfoFloCustomerSyncHeaderService { get; }

        /// <summary>
        /// Typed as an interface, like the token, cache-time, data-service, license and control
        /// properties, so callers see only the contract.
        /// </summary>
        public ILocalAppSettingsDao LocalAppSettingsDao { get; }

        public IQuickBooksOnlineTokenService TokenService { get; }

        public IQuickBooksCacheTimeConfigService CacheTimeConfigService { get; }

        public IQuickBooksDataServiceProvider DataServiceProvider { get; }

        public QuickBooksOnlineContactEntityService OnlineContactEntityService { get; }

        public QuickBooksOnlineRealInvoiceEntityService OnlineRealInvoiceEntityService { get; }

        public QuickBooksOnlineEstimateEntityService OnlineEstimateEntityService { get; }

        public QuickBooksOnlineInvoicePaymentEntityService OnlineInvoicePaymentEntityService { get; }

        public QuickBooksOnlineInvoiceProductEntityService OnlineInvoiceProductEntityService { get; }

        public QuickBooksOnlineInvoiceEntityService OnlineInvoiceEntityService { get; }

        public AccountService AccountService { get; }

        public MetaService MetaService { get; }

        public QuickBooksConfigService QuickBooksConfigService { get; }

        public QuickBooksCustomerMappingDao QuickBooksCustomerMappingDao { get; }

        public QuickBooksEntitySyncService QuickBooksEntitySyncService { get; }

        public QuickBooksSyncParamProvider QuickBooksSyncParamProvider { get; }

        public QuickBooksOnlineConfigProvider OnlineConfigProvider { get; }

        public QuickBooksOnlineContactHeaderPairRepositoryService OnlineContactHeaderPairRepositoryService { get; }

        public QuickBooksContactConverter ContactConverter { get; }

        /// <summary>
        /// Same type as DesktopContactSyncService; the two differ in the QuickBooks-side services
        /// and pair repository they were built with.
        /// </summary>
        public QuickBooksContactSyncService OnlineContactSyncService { get; }

        public ILicenseProxy LicenseProxy { get; }

        public QuickBooksSyncProgressService ProgressService { get; }

        /// <summary>
        /// Started and stopped by Program, and also the target of ControlService's buffered events.
        /// </summary>
        public QuickBooksSyncMonitor Monitor { get; }

        /// <summary>
        /// Exposed as the interface; its BufferedEvent is already wired to the monitor.
        /// </summary>
        public IQuickBooksSyncControlService ControlService { get; }

        public QuickBooksDesktopConfigProvider DesktopConfigProvider { get; }

        public QuickBooksDesktopContactHeaderPairRepositoryService DesktopContactHeaderPairRepositoryService { get; }

        public QuickBooksContactSyncService DesktopContactSyncService { get; }

        public QuickBooksDesktopJobHeaderPairRepositoryService DesktopJobHeaderPairRepositoryService { get; }

        public QuickBooksJobSyncService DesktopJobSyncService { get; }

        public QuickBooksEntityServiceFactory EntityServiceFactory { get; }

        public InvoiceProductService InvoiceProductService { get; }

        public QuickBooksOnlineInvoiceProductHeaderPairRepositoryService OnlineInvoiceProductHeaderPairRepositoryService { get; }

        public QuickBooksDesktopInvoiceProductHeaderPairRepositoryService DesktopInvoiceProductHeaderPairRepositoryService { get; }

        /// <summary>
        /// Online and Desktop product sync share the converter and the InfoFlo sides, differing in
        /// the QuickBooks side and the pair repository.
        /// </summary>
        public QuickBooksInvoiceProductSyncService OnlineInvoiceProductSyncService { get; }

        public QuickBooksInvoiceProductSyncService DesktopInvoiceProductSyncService { get; }

        public QuickBooksInvoiceSyncService OnlineInvoiceSyncService { get; }

        public QuickBooksInvoiceSyncService DesktopInvoiceSyncService { get; }

        /// <summary>
        /// The two edition sync services share the entity sync service, the param provider and the
        /// license proxy.
        /// </summary>
        public QuickBooksOnlineSyncService OnlineSyncService { get; }

        public QuickBooksDesktopSyncService DesktopSyncService { get; }
    }
}
