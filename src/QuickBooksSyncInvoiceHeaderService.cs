/*
 * Base class for QuickBooks invoice header services, where subclasses supply Initialize. Loading
 * headers by time or by id list blocks on the shared entity service and indexes the results by
 * header Id. Distinction keys join the invoice number and invoice type.
 */
using System.Collections.Generic;
using System.Linq;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public abstract class QuickBooksSyncInvoiceHeaderService : IQuickBooksSyncInvoiceHeaderService
    {
        private readonly IQuickBooksInvoiceEntityService _quickBooksInvoiceEntityService;

        protected QuickBooksSyncInvoiceHeaderService(IQuickBooksInvoiceEntityService quickBooksInvoiceEntityService)
        {
            _quickBooksInvoiceEntityService = quickBooksInvoiceEntityService;
        }

        public abstract void Initialize(SyncConfig syncConfig);

        public IDictionary<string, QuickBooksInvoiceHeader> LoadAllHeaders(System.DateTime lastSyncedDateTime)
        {
            // ToDictionary throws an ArgumentException if two returned headers share an Id, and
            // the by-id overload below behaves the same way.
            return _quickBooksInvoiceEntityService.LoadAllHeaders(lastSyncedDateTime).GetAwaiter().GetResult().ToDictionary(x => x.Id);
        }

        public IDictionary<string, QuickBooksInvoiceHeader> LoadAllHeaders(IList<string> idList)
        {
            return _quickBooksInvoiceEntityService.LoadAllHeaders(idList).GetAwaiter().GetResult().ToDictionary(x => x.Id);
        }

        public IList<string> GetDistinctions(QuickBooksInvoiceHeader quickBooksSyncHeader)
        {
            // Uses the same number@type format as the InfoFlo header keys, so invoice 1001 with
            // type T gives "1001@T".
            return new List<string>
            {
                $"{quickBooksSyncHeader.InvoiceNumber}@{quickBooksSyncHeader.InvoiceType}"
            };
        }
    }
}
