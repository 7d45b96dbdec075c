/*
 * Pairs local invoice product sync headers with QuickBooks headers through the id-pair service,
 * taking all of its behaviour from the SyncHeaderService base.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks {
    using PELDEBEX.ServerCluster.Module;

    public class QuickBooksInvoiceProductSyncHeaderService : SyncHeaderService<string, InvoiceProductSyncHeader, QuickBooksInvoiceProductSyncHeader>, IQuickBooksInvoiceProductSyncHeaderService {

        public QuickBooksInvoiceProductSyncHeaderService(IQuickBooksSyncInfoFloInvoiceProductHeaderService quickBooksSyncInfoFloInvoiceProductHeaderService, IQuickBooksSyncInvoiceProductHeaderService quickBooksSyncInvoiceProductHeaderService, ISyncHeaderIdPairService<string> quickBooksInvoiceProductSyncIdPairService) : base(quickBooksSyncInfoFloInvoiceProductHeaderService, quickBooksSyncInvoiceProductHeaderService, quickBooksInvoiceProductSyncIdPairService) {
        }

        /// <summary>
        /// Adds nothing to the base initialization and only forwards the config.
        /// </summary>
        public override void Initialize(SyncConfig syncConfig) {
            base.Initialize(syncConfig);
        }
    }
}
