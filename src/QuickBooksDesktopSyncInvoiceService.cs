/*
 * Passes sync settings for invoices to the desktop invoice entity service, which is also given to
 * the base class when constructed.
 */
using Intuit.Ipp.Data;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Project;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopSyncInvoiceService : QuickBooksSyncInvoiceService
    {
        private readonly IQuickBooksDesktopInvoiceEntityService _quickBooksDesktopInvoiceEntityService;

        public QuickBooksDesktopSyncInvoiceService(IQuickBooksDesktopInvoiceEntityService quickBooksDesktopInvoiceEntityService)
            : base(quickBooksDesktopInvoiceEntityService)
        {
            _quickBooksDesktopInvoiceEntityService = quickBooksDesktopInvoiceEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // Settings of any type other than QuickBooksDesktopConfig reach the entity service as
            // null, and base Initialize is skipped.
            _quickBooksDesktopInvoiceEntityService.Initialize(syncConfig as QuickBooksDesktopConfig);
        }
    }
}
