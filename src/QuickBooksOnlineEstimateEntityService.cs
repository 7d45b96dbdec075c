/*
 * Adapts the generic online entity service to estimates by naming the entity Estimate, copying
 * each estimate's DocNumber onto its cached record, and accepting a last item only when it has a
 * document number.
 */
using Intuit.Ipp.Data;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineEstimateEntityService : QuickBooksEntityServiceOnline<QuickBooksCachedEstimate, Estimate, BaseQuickBooksEntity<Estimate>, QuickBooksInvoiceHeader>, IQuickBooksOnlineEstimateEntityService
    {
        public QuickBooksOnlineEstimateEntityService(IQuickBooksDataServiceProvider quickBooksDataServiceProvider, IQuickBooksCachedEntityService<QuickBooksCachedEstimate, Estimate, QuickBooksInvoiceHeader> quickBooksCachedEstimateService, IQuickBooksCacheTimeConfigService quickBooksCacheTimeConfigService)
            : base(quickBooksDataServiceProvider, quickBooksCachedEstimateService, quickBooksCacheTimeConfigService)
        {
        }

        protected override void SetExtraFields(Estimate entity, QuickBooksCachedEstimate quickBooksCachedEntity)
        {
            // The document number is stored as InvoiceNumber, so a null DocNumber stays null on
            // the cached record.
            quickBooksCachedEntity.InvoiceNumber = entity.DocNumber;
        }

        protected override string EntityName => nameof(Estimate);

        protected override bool IsLastItemValid(Estimate entity)
        {
            // A null entity, or a DocNumber that is null, empty or only whitespace such as "  ",
            // makes the last item invalid.
            if (string.IsNullOrWhiteSpace(entity?.DocNumber))
            {
                return false;
            }

            return true;
        }
    }
}
