/*
 * Projects cached QuickBooks invoices onto the shared invoice header type, tagging each as an
 * invoice.
 */
using System;
using System.Linq.Expressions;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedInvoiceService : QuickBooksCachedEntityService<QuickBooksCachedInvoice, Intuit.Ipp.Data.Invoice, QuickBooksInvoiceHeader>
    {
        public QuickBooksCachedInvoiceService(IQuickbooksCachedEntityDao<QuickBooksCachedInvoice, Intuit.Ipp.Data.Invoice> quickbooksCachedInvoiceDao) : base(quickbooksCachedInvoiceDao)
        {

        }
        /// <summary>
        /// Returns an expression tree rather than a delegate, matching the estimate service's
        /// mapping.
        /// </summary>
        protected override Expression<Func<QuickBooksCachedInvoice, QuickBooksInvoiceHeader>> CacheEntityToSyncHeader()
        {
            return entity => new QuickBooksInvoiceHeader
            {
                Id = entity.ExternalId,
                IsRemoved = entity.IsDeleted,
                LastUpdate = entity.ModifiedOn,
                InvoiceNumber = entity.InvoiceNumber,
                InvoiceType = InvoiceType.Invoice
            };
        }
    }
}
