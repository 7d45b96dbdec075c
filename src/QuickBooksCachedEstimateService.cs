/*
 * Projects cached QuickBooks estimates onto the QuickBooksInvoiceHeader type that invoices also
 * use, marking each header as an estimate. The constructor passes the estimate DAO to the base
 * service.
 */
using System;
using System.Linq.Expressions;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedEstimateService : QuickBooksCachedEntityService<QuickBooksCachedEstimate, Intuit.Ipp.Data.Estimate, QuickBooksInvoiceHeader>
    {
        public QuickBooksCachedEstimateService(IQuickbooksCachedEntityDao<QuickBooksCachedEstimate, Intuit.Ipp.Data.Estimate> quickbooksCachedEstimateDao) : base(quickbooksCachedEstimateDao)
        {

        }
        /// <summary>
        /// The mapping is returned as an expression tree rather than a compiled delegate, so the
        /// code that consumes it can inspect or translate it.
        /// </summary>
        protected override Expression<Func<QuickBooksCachedEstimate, QuickBooksInvoiceHeader>> CacheEntityToSyncHeader()
        {
            return entity => new QuickBooksInvoiceHeader
            {
                Id = entity.ExternalId,
                IsRemoved = entity.IsDeleted,
                LastUpdate = entity.ModifiedOn,
                InvoiceNumber = entity.InvoiceNumber,
                InvoiceType = InvoiceType.Estimate
            };
        }
    }
}
