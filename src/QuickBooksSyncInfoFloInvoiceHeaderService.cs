/*
 * Supplies InfoFlo-side invoice sync headers for QuickBooks sync. Initialize stores the config,
 * and its UserId then scopes the loading of headers changed since a given time. Each header's
 * distinction key joins its invoice number and invoice type.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncInfoFloInvoiceHeaderService : IQuickBooksSyncInfoFloInvoiceHeaderService
    {
        private readonly IInvoiceSyncHeaderService _invoiceSyncHeaderService;

        /// <summary>
        /// Null until Initialize runs, or when the config given is not a QuickBooksSyncConfig.
        /// LoadAllHeaders reads UserId from it.
        /// </summary>
        private QuickBooksSyncConfig config;

        public QuickBooksSyncInfoFloInvoiceHeaderService(IInvoiceSyncHeaderService invoiceSyncHeaderService)
        {
            _invoiceSyncHeaderService = invoiceSyncHeaderService;
        }

        public void Initialize(SyncConfig syncConfig)
        {
            config = syncConfig as QuickBooksSyncConfig;
        }

        public IDictionary<Guid, InvoiceSyncHeader> LoadAllHeaders(DateTime lastSyncedDateTime)
        {
            return _invoiceSyncHeaderService.LoadAll(config.UserId, lastSyncedDateTime);
        }

        public IDictionary<Guid, InvoiceSyncHeader> LoadAllHeaders(IList<Guid> idList)
        {
            throw new NotImplementedException();
        }

        public IList<string> GetDistinctions(InvoiceSyncHeader infoFloSyncHeader)
        {
            // Yields one key per header. For example, invoice number 1001 with type T gives
            // "1001@T", which matches the format the QuickBooks header service builds.
            return new List<string>
            {
                $"{infoFloSyncHeader.InvoiceNumber}@{infoFloSyncHeader.InvoiceType}"
            };
        }
    }
}
