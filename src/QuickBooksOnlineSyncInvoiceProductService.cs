/*
 * Provides QuickBooks Online read, save, update and delete for invoice products. It keeps the
 * online-typed entity service so that Initialize can authorize it.
 */
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineSyncInvoiceProductService : QuickBooksSyncInvoiceProductService
    {
        private readonly IQuickBooksInvoiceProductEntityServiceOnline _quickBooksOnlineInvoiceProductEntityService;

        public QuickBooksOnlineSyncInvoiceProductService(IQuickBooksInvoiceProductEntityServiceOnline quickBooksOnlineInvoiceProductEntityService) : base(quickBooksOnlineInvoiceProductEntityService)
        {
            _quickBooksOnlineInvoiceProductEntityService = quickBooksOnlineInvoiceProductEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // Waits synchronously for Authorize; the cast passes any config of another type as
            // null.
            _quickBooksOnlineInvoiceProductEntityService.Authorize(syncConfig as QuickBooksOnlineConfig).GetAwaiter().GetResult();
        }
    }
}
