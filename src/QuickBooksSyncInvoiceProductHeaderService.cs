/*
 * Base class for loading QuickBooks invoice-product headers and building their match keys.
 * Subclasses supply Initialize, and the online subclass uses it to authorize. The load methods
 * then block on the entity service's async calls and index the returned headers by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public abstract class QuickBooksSyncInvoiceProductHeaderService : IQuickBooksSyncInvoiceProductHeaderService
    {
        private readonly IQuickBooksInvoiceProductEntityService _quickBooksInvoiceProductEntityService;

        public QuickBooksSyncInvoiceProductHeaderService(IQuickBooksInvoiceProductEntityService quickBooksInvoiceProductEntityService)
        {
            _quickBooksInvoiceProductEntityService = quickBooksInvoiceProductEntityService;
        }

        public abstract void Initialize(SyncConfig syncConfig);

        public IDictionary<string, QuickBooksInvoiceProductSyncHeader> LoadAllHeaders(DateTime lastSyncedDateTime)
        {
            // ToDictionary throws ArgumentException if two headers share an Id and fails on a null
            // Id, so the entity service must return unique, non-null Ids.
            return _quickBooksInvoiceProductEntityService.LoadAllHeaders(lastSyncedDateTime).GetAwaiter().GetResult().ToDictionary(x => x.Id, x => x);
        }

        public IDictionary<string, QuickBooksInvoiceProductSyncHeader> LoadAllHeaders(IList<string> idList)
        {
            // With the online entity service, items outside the three product types are dropped,
            // so the dictionary can hold fewer entries than idList.
            return _quickBooksInvoiceProductEntityService.LoadAllHeaders(idList).GetAwaiter().GetResult().ToDictionary(x => x.Id, x => x);
        }

        /// <summary>
        /// Builds a match key from name and unit price with two decimals, as the server side does.
        /// For example, "Widget" at 5 gives "Widget-5.00".
        /// </summary>
        public IList<string> GetDistinctions(QuickBooksInvoiceProductSyncHeader externalSyncHeader)
        {
            return new List<string>() { $"{externalSyncHeader.Name}-{externalSyncHeader.UnitPrice.ToString("0.00")}" };
        }
    }
}
