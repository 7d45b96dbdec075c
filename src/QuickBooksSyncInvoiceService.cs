/*
 * Base class for QuickBooks invoice sync services. Get, Save, Update and Delete each call the
 * async entity service and block on the result, so callers see synchronous methods. Subclasses
 * supply Initialize and may extend Get.
 */
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public abstract class QuickBooksSyncInvoiceService : IQuickBooksSyncInvoiceService
    {
        private readonly IQuickBooksInvoiceEntityService _quickBooksInvoiceEntityService;

        protected QuickBooksSyncInvoiceService(IQuickBooksInvoiceEntityService quickBooksInvoiceEntityService)
        {
            _quickBooksInvoiceEntityService = quickBooksInvoiceEntityService;
        }

        public abstract void Initialize(SyncConfig syncConfig);

        /// <summary>
        /// Virtual so that subclasses can enrich the fetched invoice, as the online service does by
        /// adding payments.
        /// </summary>
        public virtual QuickBooksInvoice Get(string quickBooksInvoiceId)
        {
            return _quickBooksInvoiceEntityService.Get(quickBooksInvoiceId).GetAwaiter().GetResult();
        }

        public QuickBooksInvoice Save(QuickBooksInvoice quickBooksInvoice)
        {
            return _quickBooksInvoiceEntityService.Save(quickBooksInvoice).GetAwaiter().GetResult();
        }

        public QuickBooksInvoice Update(QuickBooksInvoice quickBooksInvoice)
        {
            return _quickBooksInvoiceEntityService.Update(quickBooksInvoice).GetAwaiter().GetResult();
        }

        public void Delete(string quickBooksInvoiceId)
        {
            _quickBooksInvoiceEntityService.Delete(quickBooksInvoiceId).GetAwaiter().GetResult();
        }

        public IList<string> GetDistinction(QuickBooksInvoice entity)
        {
            // Returns a new empty list on each call, so invoices produce no distinction keys here.
            return new List<string>();
        }
    }
}
