/*
 * Chooses and prepares the online or desktop implementation of each QuickBooks entity service
 * (contacts, invoices, invoice products, invoice payments, jobs) for a given sync configuration.
 * All implementations are injected once through the constructor and kept in fields. Each getter
 * branches on the runtime type of the config: an online config leads to Authorize, a desktop
 * config leads to Initialize, and any other type raises ApplicationException. The same injected
 * instance is returned and prepared again on every call.
 */
using System;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksEntityServiceFactory : IQuickBooksEntityServiceFactory
    {
        /// <summary>
        /// There is one reference per entity kind and edition, held for the factory's lifetime. The
        /// getters hand back these references rather than creating new objects.
        /// </summary>
        private readonly IQuickBooksOnlineContactEntityService _quickBooksOnlineContactEntityService;
        private readonly IQuickBooksOnlineInvoiceEntityService _quickBooksOnlineInvoiceEntityService;
        private readonly IQuickBooksDesktopContactEntityService _quickBooksDesktopContactEntityService;
        private readonly IQuickBooksDesktopInvoiceEntityService _quickBooksDesktopInvoiceEntityService;
        private readonly IQuickBooksInvoiceProductEntityServiceOnline _quickBooksOnlineInvoiceProductEntityService;
        private readonly IQuickBooksInvoiceProductEntityServiceDesktop _quickBooksDesktopInvoiceProductEntityService;
        private readonly IQuickBooksOnlineInvoicePaymentEntityService _quickBooksOnlineInvoicePaymentEntityService;
        private readonly IQuickBooksDesktopInvoicePaymentEntityService _quickBooksDesktopInvoicePaymentEntityService;
        private readonly IQuickBooksDesktopJobEntityService _quickBooksDesktopJobEntityService;

        /// <summary>
        /// Arguments are stored as given. A null one surfaces as a NullReferenceException only when
        /// a getter dispatches to it.
        /// </summary>
        public QuickBooksEntityServiceFactory(
            IQuickBooksOnlineContactEntityService quickBooksOnlineContactEntityService,
            IQuickBooksOnlineInvoiceEntityService quickBooksOnlineInvoiceEntityService,
            IQuickBooksInvoiceProductEntityServiceOnline quickBooksOnlineInvoiceProductEntityService,
            IQuickBooksDesktopContactEntityService quickBooksDesktopContactEntityService,
            IQuickBooksDesktopInvoiceEntityService quickBooksDesktopInvoiceEntityService,
            IQuickBooksInvoiceProductEntityServiceDesktop quickBooksDesktopInvoiceProductEntityService,
            IQuickBooksOnlineInvoicePaymentEntityService quickBooksOnlineInvoicePaymentEntityService,
            IQuickBooksDesktopInvoicePaymentEntityService quickBooksDesktopInvoicePaymentEntityService,
            IQuickBooksDesktopJobEntityService quickBooksDesktopJobEntityService)
        {
            _quickBooksOnlineContactEntityService = quickBooksOnlineContactEntityService;
            _quickBooksOnlineInvoiceEntityService = quickBooksOnlineInvoiceEntityService;
            _quickBooksDesktopContactEntityService = quickBooksDesktopContactEntityService;
            _quickBooksDesktopInvoiceEntityService = quickBooksDesktopInvoiceEntityService;
            _quickBooksOnlineInvoiceProductEntityService = quickBooksOnlineInvoiceProductEntityService;
            _quickBooksDesktopInvoiceProductEntityService = quickBooksDesktopInvoiceProductEntityService;
            _quickBooksOnlineInvoicePaymentEntityService = quickBooksOnlineInvoicePaymentEntityService;
            _quickBooksDesktopInvoicePaymentEntityService = quickBooksDesktopInvoicePaymentEntityService;
            _quickBooksDesktopJobEntityService = quickBooksDesktopJobEntityService;
        }

        /// <summary>
        /// This is the only getter that awaits Authorize, so the online contact service is returned
        /// after authorization finishes. The desktop branch runs synchronously inside the async
        /// method.
        /// </summary>
        public async Task<IQuickBooksContactEntityService> GetContactService(SyncConfig config)
        {
            // A type pattern never matches null, so a null config skips both branches and reaches
            // the throw below.
            if (config is QuickBooksOnlineConfig onlineConfig)
            {
                await _quickBooksOnlineContactEntityService.Authorize(onlineConfig);
                return _quickBooksOnlineContactEntityService;
            }
            if (config is QuickBooksDesktopConfig desktopConfig)
            {
                _quickBooksDesktopContactEntityService.Initialize(desktopConfig);
                return _quickBooksDesktopContactEntityService;

            }
            // Reached for null or any config type other than the two editions. The message text is
            // shared with the other getters.
            throw new ApplicationException("Unknown invoice service config type");
        }

        /// <summary>
        /// Same dispatch as GetContactService but synchronous. The Authorize call's result is not
        /// awaited here, so the service is returned immediately.
        /// </summary>
        public IQuickBooksInvoiceEntityService GetInvoiceService(SyncConfig config)
        {
            if (config is QuickBooksOnlineConfig onlineConfig)
            {
                _quickBooksOnlineInvoiceEntityService.Authorize(onlineConfig);
                return _quickBooksOnlineInvoiceEntityService;
            }
            if (config is QuickBooksDesktopConfig desktopConfig)
            {
                _quickBooksDesktopInvoiceEntityService.Initialize(desktopConfig);
                return _quickBooksDesktopInvoiceEntityService;

            }

            throw new ApplicationException("Unknown invoice service config type");
        }

        /// <summary>
        /// Follows the same online-or-desktop dispatch as the invoice getter, using the
        /// edition-specific invoice product interfaces.
        /// </summary>
        public IQuickBooksInvoiceProductEntityService GetInvoiceProductEntityService(SyncConfig config)
        {
            if (config is QuickBooksOnlineConfig onlineConfig)
            {
                _quickBooksOnlineInvoiceProductEntityService.Authorize(onlineConfig);
                return _quickBooksOnlineInvoiceProductEntityService;
            }
            if (config is QuickBooksDesktopConfig desktopConfig)
            {
                _quickBooksDesktopInvoiceProductEntityService.Initialize(desktopConfig);
                return _quickBooksDesktopInvoiceProductEntityService;

            }

            throw new ApplicationException("Unknown invoice service config type");
        }

        /// <summary>
        /// Uses the same dispatch for payment services. A desktop config is passed to Initialize
        /// before the shared instance is returned.
        /// </summary>
        public IQuickBooksInvoicePaymentEntityService GetInvoicePaymentEntityService(SyncConfig config)
        {
            if (config is QuickBooksOnlineConfig onlineConfig)
            {
                _quickBooksOnlineInvoicePaymentEntityService.Authorize(onlineConfig);
                return _quickBooksOnlineInvoicePaymentEntityService;
            }
            if (config is QuickBooksDesktopConfig desktopConfig)
            {
                _quickBooksDesktopInvoicePaymentEntityService.Initialize(desktopConfig);
                return _quickBooksDesktopInvoicePaymentEntityService;

            }

            throw new ApplicationException("Unknown invoice service config type");
        }

        /// <summary>
        /// Only a desktop job service is injected, so this getter cannot serve the online edition.
        /// </summary>
        public IQuickBooksJobEntityService GetJobEntityService(SyncConfig config)
        {
            // An online config is rejected explicitly, with the same exception type as an unknown
            // config. Callers cannot tell the two cases apart by exception type.
            if (config is QuickBooksOnlineConfig)
            {

                throw new ApplicationException("Unknown invoice service config type");
            }

            if (config is QuickBooksDesktopConfig desktopConfig)
            {
                // The desktop job service is prepared with this config before being returned. Any
                // earlier holder of the same instance shares it.
                _quickBooksDesktopJobEntityService.Initialize(desktopConfig);
                return _quickBooksDesktopJobEntityService;

            }

            // Reached for null or any config type other than the desktop one.
            throw new ApplicationException("Unknown invoice service config type");
        }
    }
}
