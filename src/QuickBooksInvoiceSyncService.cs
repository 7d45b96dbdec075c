/*
 * Fixes the generic sync service to invoices with string keys, wiring a converter, the InfoFlo and
 * QuickBooks invoice services and the invoice header service into the base. The overrides supply
 * the entity label, the external system name and display names for either side.
 */
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksInvoiceSyncService : SyncService<string, InvoiceBase, QuickBooksInvoice>, IQuickBooksInvoiceSyncService
    {
        public QuickBooksInvoiceSyncService(IQuickBooksInvoiceConverter quickBooksInvoiceConverter, IQuickBooksSyncInfoFloInvoiceService quickBooksSyncInfoFloInvoiceService, IQuickBooksSyncInvoiceService quickBooksSyncInvoiceService, IQuickBooksInvoiceSyncHeaderService quickBooksInvoiceSyncHeaderService) : base(quickBooksInvoiceConverter, quickBooksSyncInfoFloInvoiceService, quickBooksSyncInvoiceService, quickBooksInvoiceSyncHeaderService)
        {
        }

        protected override string EntityType => "匯出的發票";
        protected override string ExternalName => "QuickBooks";

        /// <summary>
        /// A null invoice or null invoice number yields an empty string.
        /// </summary>
        protected override string GetDisplayName(InvoiceBase infoFloEntity)
            => infoFloEntity?.InvoiceNumber ?? "";

        /// <summary>
        /// Both the wrapper and its Entity may be null; either case yields an empty string rather
        /// than throwing.
        /// </summary>
        protected override string GetDisplayName(QuickBooksInvoice externalEntity)
            => externalEntity?.Entity?.DocNumber ?? "";
    }
}
