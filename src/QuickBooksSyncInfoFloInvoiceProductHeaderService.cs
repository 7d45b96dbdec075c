/*
 * Supplies the local side's invoice-product headers for a QuickBooks sync. Initialize stores the
 * config, and date-based loading goes through the injected header service. Each header gets a
 * match key in the same name-price form that the QuickBooks side builds, so equal products pair
 * up.
 */
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Sync;
using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncInfoFloInvoiceProductHeaderService : IQuickBooksSyncInfoFloInvoiceProductHeaderService
    {
        private readonly IInvoiceProductSyncHeaderService _invoiceProductSyncHeaderService;
        private QuickBooksSyncConfig _quickBooksSyncConfig;

        public QuickBooksSyncInfoFloInvoiceProductHeaderService(IInvoiceProductSyncHeaderService invoiceProductSyncHeaderService)
        {
            _invoiceProductSyncHeaderService = invoiceProductSyncHeaderService;
        }

        public void Initialize(SyncConfig syncConfig)
        {
            _quickBooksSyncConfig = syncConfig as QuickBooksSyncConfig;
        }

        /// <summary>
        /// Initialize must first run with a QuickBooksSyncConfig, because the stored config is read
        /// first; a null config throws NullReferenceException.
        /// </summary>
        public IDictionary<Guid, InvoiceProductSyncHeader> LoadAllHeaders(DateTime lastSyncedDateTime)
        {
            Guid userId = _quickBooksSyncConfig.UserId;

            return _invoiceProductSyncHeaderService.LoadAll(lastSyncedDateTime);
        }

        public IDictionary<Guid, InvoiceProductSyncHeader> LoadAllHeaders(IList<Guid> idList)
        {
            throw new NotSupportedException();
        }

        public IList<string> GetDistinctions(InvoiceProductSyncHeader infoFloSyncHeader)
        {
            // "Widget" at 12.5 gives "Widget-12.50", the same key the QuickBooks header builds for
            // that item.
            return new List<string>() { $"{infoFloSyncHeader.Name}-{infoFloSyncHeader.UnitPrice.ToString("0.00")}" };
        }
    }
}
