/*
 * Loads QuickBooks Online invoice-product headers. It keeps its own reference to the online entity
 * service because the base holds only a private field typed to the general interface.
 */
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineSyncInvoiceProductHeaderService : QuickBooksSyncInvoiceProductHeaderService
    {
        private readonly IQuickBooksInvoiceProductEntityServiceOnline _quickBooksOnlineInvoiceProductEntityService;

        public QuickBooksOnlineSyncInvoiceProductHeaderService(IQuickBooksInvoiceProductEntityServiceOnline quickBooksOnlineInvoiceProductEntityService) : base(quickBooksOnlineInvoiceProductEntityService)
        {
            _quickBooksOnlineInvoiceProductEntityService = quickBooksOnlineInvoiceProductEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // Blocks until Authorize finishes; the cast passes any config that is not a
            // QuickBooksOnlineConfig as null.
            _quickBooksOnlineInvoiceProductEntityService.Authorize(syncConfig as QuickBooksOnlineConfig).GetAwaiter().GetResult();
        }
    }
}
