/*
 * Hands the desktop entity service to the shared invoice-product header sync base and keeps a
 * typed reference, so Initialize can pass the desktop config.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopSyncInvoiceProductHeaderService : QuickBooksSyncInvoiceProductHeaderService
    {
        private readonly IQuickBooksInvoiceProductEntityServiceDesktop quickBooksInvoiceProductEntityServiceDesktop;

        public QuickBooksDesktopSyncInvoiceProductHeaderService(IQuickBooksInvoiceProductEntityServiceDesktop quickBooksDesktopInvoiceProductEntityService)
           : base(quickBooksDesktopInvoiceProductEntityService)
        {
            quickBooksInvoiceProductEntityServiceDesktop = quickBooksDesktopInvoiceProductEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // The as cast turns any other SyncConfig type into null, which is then passed on.
            quickBooksInvoiceProductEntityServiceDesktop.Initialize(syncConfig as QuickBooksDesktopConfig);
        }
    }
}
