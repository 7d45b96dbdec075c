/*
 * Wires the full invoice-product sync base to the desktop entity service, keeping a typed copy so
 * Initialize can forward the desktop config.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopSyncInvoiceProductService : QuickBooksSyncInvoiceProductService
    {
        private readonly IQuickBooksInvoiceProductEntityServiceDesktop quickBooksInvoiceProductEntityServiceDesktop;

        public QuickBooksDesktopSyncInvoiceProductService(IQuickBooksInvoiceProductEntityServiceDesktop quickBooksDesktopInvoiceProductEntityService)
           : base(quickBooksDesktopInvoiceProductEntityService)
        {
            quickBooksInvoiceProductEntityServiceDesktop = quickBooksDesktopInvoiceProductEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // A SyncConfig that is not a QuickBooksDesktopConfig reaches the entity service as
            // null.
            quickBooksInvoiceProductEntityServiceDesktop.Initialize(syncConfig as QuickBooksDesktopConfig);
        }
    }
}
