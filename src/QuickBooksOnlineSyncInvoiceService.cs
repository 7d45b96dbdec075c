/*
 * Online invoice sync service that authorizes the online invoice entity service during Initialize.
 * On Get, it loads the invoice's payments from a separate payment service and attaches them to the
 * invoice fetched by the base class.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineSyncInvoiceService : QuickBooksSyncInvoiceService
    {
        private readonly IQuickBooksOnlineInvoiceEntityService _quickBooksOnlineInvoiceEntityService;
        private readonly IQuickBooksOnlineInvoicePaymentEntityService _quickBooksOnlineInvoicePaymentService;

        public QuickBooksOnlineSyncInvoiceService(IQuickBooksOnlineInvoiceEntityService quickBooksOnlineInvoiceEntityService, IQuickBooksOnlineInvoicePaymentEntityService quickBooksOnlineInvoicePaymentEntityService) : base(quickBooksOnlineInvoiceEntityService)
        {
            _quickBooksOnlineInvoiceEntityService = quickBooksOnlineInvoiceEntityService;
            _quickBooksOnlineInvoicePaymentService = quickBooksOnlineInvoicePaymentEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            var quickBooksConfig = syncConfig as QuickBooksOnlineConfig;
            // Authorization is waited on synchronously, so Initialize returns only once it
            // completes. A config that is not an online config is passed on as null.
            _quickBooksOnlineInvoiceEntityService.Authorize(quickBooksConfig).GetAwaiter().GetResult();
        }

        public override QuickBooksInvoice Get(string quickBooksInvoiceId)
        {
            var quickBooksInvoice = base.Get(quickBooksInvoiceId);
            // Payments are looked up by the same QuickBooks invoice id and replace whatever
            // Payments value the base fetch left on the invoice.
            quickBooksInvoice.Payments = _quickBooksOnlineInvoicePaymentService.LoadAllPayment(quickBooksInvoiceId);
            return quickBooksInvoice;
        }
    }
}
