using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The invoice payments of a QuickBooks Online company.
    /// </summary>
    public interface IQuickBooksOnlineInvoicePaymentEntityService : IQuickBooksInvoicePaymentEntityService
    {
        Task Authorize(QuickBooksOnlineConfig config);

        Task<IList<QuickBooksInvoicePaymentHeader>> LoadAllHeaders(DateTime modifiedAfter);

        Task<QuickBooksInvoicePayment> Save(QuickBooksInvoicePayment quickBookDomain);

        Task<QuickBooksInvoicePayment> Update(QuickBooksInvoicePayment quickBookDomain);

        Task Delete(string id);

        /// <summary>
        /// The payments of one invoice.
        /// </summary>
        IList<Payment> LoadAllPayment(string invoiceId);
    }
}
