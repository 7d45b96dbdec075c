/*
 * Online QuickBooks invoice service that plugs invoice specifics into the generic online entity
 * service. It names the entity Invoice and copies DocNumber into the cached record's
 * InvoiceNumber. It treats an invoice with no document number as not valid as a last item.
 */
using Intuit.Ipp.Data;
using Intuit.Ipp.QueryFilter;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineRealInvoiceEntityService : QuickBooksEntityServiceOnline<QuickBooksCachedInvoice, Invoice, BaseQuickBooksEntity<Invoice>, QuickBooksInvoiceHeader>, IQuickBooksOnlineRealInvoiceEntityService
    {
        public QuickBooksOnlineRealInvoiceEntityService(IQuickBooksDataServiceProvider quickBooksDataServiceProvider, IQuickBooksCachedEntityService<QuickBooksCachedInvoice, Invoice, QuickBooksInvoiceHeader> quickBooksCachedInvoiceService, IQuickBooksCacheTimeConfigService quickBooksCacheTimeConfigService) : base(quickBooksDataServiceProvider, quickBooksCachedInvoiceService, quickBooksCacheTimeConfigService)
        {
        }

        protected override void SetExtraFields(Invoice entity, QuickBooksCachedInvoice quickBooksCachedEntity)
        {
            quickBooksCachedEntity.InvoiceNumber = entity.DocNumber;
        }

        protected override string EntityName => nameof(Invoice);

        protected override bool IsLastItemValid(Invoice entity)
        {
            // A null entity, or a DocNumber that is empty or only whitespace, makes the item
            // invalid.
            if (string.IsNullOrWhiteSpace(entity?.DocNumber))
            {
                return false;
            }

            return true;
        }
    }
}
