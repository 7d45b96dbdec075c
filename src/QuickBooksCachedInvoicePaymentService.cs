/*
 * Serves cached invoice payments by giving the base service a mapping from a cached row to a sync
 * header, and by listing the payments of one invoice within one account.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Intuit.Ipp.Data;
using Spring.Transaction.Interceptor;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedInvoicePaymentService :
        QuickBooksCachedEntityService<QuickBooksCachedInvoicePayment, Payment, QuickBooksInvoicePaymentHeader>,
        IQuickBooksCachedInvoicePaymentService
    {
        public QuickBooksCachedInvoicePaymentService(
            IQuickbooksCachedEntityDao<QuickBooksCachedInvoicePayment, Payment>
                quickbooksCachedInvoicePaymentDao) :
            base(quickbooksCachedInvoicePaymentDao)
        {
        }

        /// <summary>
        /// Returned as an expression tree, not a compiled delegate: ExternalId becomes Id,
        /// IsDeleted becomes IsRemoved, ModifiedOn becomes LastUpdate, and InvoiceId is copied
        /// across.
        /// </summary>
        protected override Expression<System.Func<QuickBooksCachedInvoicePayment, QuickBooksInvoicePaymentHeader>>
            CacheEntityToSyncHeader()
        {
            return entity => new QuickBooksInvoicePaymentHeader
            {
                Id = entity.ExternalId,
                IsRemoved = entity.IsDeleted,
                LastUpdate = entity.ModifiedOn,
                InvoiceId = entity.InvoiceId
            };
        }

        [Transaction(ReadOnly = true)]
        public IList<QuickBooksCachedInvoicePayment> LoadAllByInvoiceId(string accountName, string invoiceId)
        {
            // Matching the account name as well keeps one account's payments out of another's
            // result when invoice ids coincide; no match yields an empty list.
            return m_objectDao.GetQuery()
                .Where(entity => entity.AccountName == accountName && entity.InvoiceId == invoiceId).ToList();
        }
    }
}
