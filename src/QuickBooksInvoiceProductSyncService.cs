/*
 * Syncs invoice products between the local model and QuickBooks, wiring the converter, the two
 * entity services and the header service into the base, and supplying only display names and
 * labels.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks {
    using PELDEBEX.ServerCluster.Module;

    public class QuickBooksInvoiceProductSyncService : SyncService<string, InvoiceProduct, QuickBooksInvoiceProduct>, IQuickBooksInvoiceProductSyncService {
        public QuickBooksInvoiceProductSyncService(IQuickBooksInvoiceProductConverter quickBooksInvoiceProductConverter, IQuickBooksSyncInfoFloInvoiceProductService quickBooksSyncInfoFloInvoiceProductService, IQuickBooksSyncInvoiceProductService quickBooksSyncInvoiceProductService, IQuickBooksInvoiceProductSyncHeaderService quickBooksInvoiceProductSyncHeaderService) : base(quickBooksInvoiceProductConverter, quickBooksSyncInfoFloInvoiceProductService, quickBooksSyncInvoiceProductService, quickBooksInvoiceProductSyncHeaderService) {
        }

        protected override string GetDisplayName(InvoiceProduct infoFloEntity) {
            // A null entity or a null name yields an empty string instead of null.
            return infoFloEntity?.Name ?? "";
        }

        protected override string GetDisplayName(QuickBooksInvoiceProduct externalEntity) {
            // Reads the name from the wrapped QuickBooks item and returns an empty string when the
            // wrapper, its entity or the name is null.
            return externalEntity?.Entity?.Name ?? "";
        }

        protected override string EntityType => "Invoice Product";
        protected override string ExternalName => "QuickBooks";
    }
}
