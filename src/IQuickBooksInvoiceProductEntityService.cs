/*
 * Declares item access for a QuickBooks account: loading item headers changed after a time or by
 * id, on top of the shared get, save, update and delete.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Intuit.Ipp.Core;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The items of a QuickBooks account (Online or Desktop).
    /// </summary>
    public interface IQuickBooksInvoiceProductEntityService : IQuickBooksEntityService<QuickBooksInvoiceProduct>
    {
        /// <summary>
        /// Helper's FindOrAdd methods give null when this context is null.
        /// </summary>
        ServiceContext ServiceContext { get; }

        Task<IList<QuickBooksInvoiceProductSyncHeader>> LoadAllHeaders(DateTime modifiedAfter);

        Task<IList<QuickBooksInvoiceProductSyncHeader>> LoadAllHeaders(IList<string> entityIds);
    }
}
