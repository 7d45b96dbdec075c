/*
 * Base class for the QuickBooks invoice-product create, read, update and delete operations used by
 * the sync. Each operation calls the async entity service and blocks on the result, so exceptions
 * pass straight through. Subclasses provide Initialize, and GetDistinction builds the match key
 * that is compared against local products.
 */
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public abstract class QuickBooksSyncInvoiceProductService : IQuickBooksSyncInvoiceProductService
    {
        private readonly IQuickBooksInvoiceProductEntityService _quickBooksInvoiceProductEntityService;

        public QuickBooksSyncInvoiceProductService(IQuickBooksInvoiceProductEntityService quickBooksInvoiceProductEntityService)
        {
            _quickBooksInvoiceProductEntityService = quickBooksInvoiceProductEntityService;
        }

        public abstract void Initialize(SyncConfig syncConfig);

        public QuickBooksInvoiceProduct Get(string id)
        {
            return _quickBooksInvoiceProductEntityService.Get(id).GetAwaiter().GetResult();
        }

        public QuickBooksInvoiceProduct Save(QuickBooksInvoiceProduct quickBooksItem)
        {
            return _quickBooksInvoiceProductEntityService.Save(quickBooksItem).GetAwaiter().GetResult();
        }

        public QuickBooksInvoiceProduct Update(QuickBooksInvoiceProduct quickBooksItem)
        {
            return _quickBooksInvoiceProductEntityService.Update(quickBooksItem).GetAwaiter().GetResult();
        }

        public void Delete(string id)
        {
            _quickBooksInvoiceProductEntityService.Delete(id).GetAwaiter().GetResult();
        }

        public IList<string> GetDistinction(QuickBooksInvoiceProduct entity)
        {
            // With no entity or no wrapped entity, the result is empty and no key can match.
            // Otherwise "Bolt" at 0.5 gives "Bolt-0.50", the same form as the header and local
            // keys.
            return entity?.Entity == null
                ? new List<string>()
                : new List<string>() { entity.Entity.Name + "-" + entity.Entity.UnitPrice.ToString("0.00") };
        }
    }
}
