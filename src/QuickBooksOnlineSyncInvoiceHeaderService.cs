/*
 * Online variant of the invoice header service. Its only added work is authorizing the online
 * invoice entity service from the sync config during Initialize.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineSyncInvoiceHeaderService : QuickBooksSyncInvoiceHeaderService
    {
        private readonly IQuickBooksOnlineInvoiceEntityService _quickBooksOnlineInvoiceEntityService;

        public QuickBooksOnlineSyncInvoiceHeaderService(IQuickBooksOnlineInvoiceEntityService quickBooksOnlineInvoiceEntityService) : base(quickBooksOnlineInvoiceEntityService)
        {
            _quickBooksOnlineInvoiceEntityService = quickBooksOnlineInvoiceEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            var quickBooksConfig = syncConfig as QuickBooksOnlineConfig;
            // Blocks until authorization finishes. A config that is not a QuickBooksOnlineConfig
            // reaches Authorize as null through the as-cast.
            _quickBooksOnlineInvoiceEntityService.Authorize(quickBooksConfig).GetAwaiter().GetResult();
        }
    }
}
