/*
 * Passes sync settings for invoice headers to the desktop invoice entity service, the same
 * instance the base class gets at construction.
 */
using Intuit.Ipp.Data;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Project;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Passes sync settings to the desktop invoice entity service.
    /// </summary>
    public class QuickBooksDesktopSyncInvoiceHeaderService : QuickBooksSyncInvoiceHeaderService
    {
        /// <summary>
        /// Typed as the desktop interface so Initialize can hand it desktop settings.
        /// </summary>
        private readonly IQuickBooksDesktopInvoiceEntityService _quickBooksDesktopInvoiceEntityService;

        public QuickBooksDesktopSyncInvoiceHeaderService(IQuickBooksDesktopInvoiceEntityService quickBooksDesktopInvoiceEntityService)
            : base(quickBooksDesktopInvoiceEntityService)
        {
            _quickBooksDesktopInvoiceEntityService = quickBooksDesktopInvoiceEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // The as cast gives null when the settings are not QuickBooksDesktopConfig, and that
            // null is passed on; base Initialize is not called.
            _quickBooksDesktopInvoiceEntityService.Initialize(syncConfig as QuickBooksDesktopConfig);
        }
    }
}
