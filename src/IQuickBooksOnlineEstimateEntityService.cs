/*
 * Declares the Online estimate calls; each record travels as an SDK Estimate wrapped with its
 * QuickBooks id and last change time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The estimates of a QuickBooks Online company.
    /// </summary>
    public interface IQuickBooksOnlineEstimateEntityService
    {
        Task Authorize(QuickBooksOnlineConfig config);

        /// <summary>
        /// Loads the headers of estimates changed after the given time.
        /// </summary>
        Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(DateTime modifiedAfter);

        /// <summary>
        /// Loads the headers of just the listed QuickBooks ids.
        /// </summary>
        Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(IList<string> entityIds);

        Task<BaseQuickBooksEntity<Estimate>> Get(string id);

        /// <summary>
        /// Update takes the same wrapper, carrying the id of an estimate already stored.
        /// </summary>
        Task<BaseQuickBooksEntity<Estimate>> Save(BaseQuickBooksEntity<Estimate> quickBookDomain);

        Task<BaseQuickBooksEntity<Estimate>> Update(BaseQuickBooksEntity<Estimate> quickBookDomain);
    }
}
