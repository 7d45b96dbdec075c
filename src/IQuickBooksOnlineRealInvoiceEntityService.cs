/*
 * Declares the Online invoice calls; each record travels as an SDK Invoice wrapped with its
 * QuickBooks id and last change time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The invoices of a QuickBooks Online company.
    /// </summary>
    public interface IQuickBooksOnlineRealInvoiceEntityService
    {
        Task Authorize(QuickBooksOnlineConfig config);

        /// <summary>
        /// Loads the headers of invoices changed after the given time.
        /// </summary>
        Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(DateTime modifiedAfter);

        /// <summary>
        /// Loads the headers of just the listed QuickBooks ids.
        /// </summary>
        Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(IList<string> entityIds);

        Task<BaseQuickBooksEntity<Invoice>> Get(string id);

        Task<BaseQuickBooksEntity<Invoice>> Save(BaseQuickBooksEntity<Invoice> quickBookDomain);

        /// <summary>
        /// Update takes the same wrapper, carrying the id of an invoice already stored.
        /// </summary>
        Task<BaseQuickBooksEntity<Invoice>> Update(BaseQuickBooksEntity<Invoice> quickBookDomain);
    }
}
