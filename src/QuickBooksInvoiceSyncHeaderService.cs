/*
 * Fixes the generic sync header service to string keys, pairing InfoFlo invoice headers with
 * QuickBooks invoice headers without adding behaviour.
 */
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksInvoiceSyncHeaderService : SyncHeaderService<string, InvoiceSyncHeader, QuickBooksInvoiceHeader>,IQuickBooksInvoiceSyncHeaderService
    {
        /// <summary>
        /// Hands the InfoFlo header service, QuickBooks header service and Id pair service straight
        /// to the base.
        /// </summary>
        public QuickBooksInvoiceSyncHeaderService(IQuickBooksSyncInfoFloInvoiceHeaderService quickBooksSyncInfoFloInvoiceHeaderService, IQuickBooksSyncInvoiceHeaderService quickBooksSyncInvoiceHeaderService, ISyncHeaderIdPairService<string> quickBooksInvoiceSyncIdPairService) : base(quickBooksSyncInfoFloInvoiceHeaderService, quickBooksSyncInvoiceHeaderService, quickBooksInvoiceSyncIdPairService)
        {
        }
    }
}
