using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The QuickBooks customers of an account (Online or Desktop).
    /// </summary>
    public interface IQuickBooksContactEntityService : IQuickBooksEntityService<QuickBooksCustomer>
    {
        Task<IList<QuickBooksContactHeader>> LoadAllHeaders(DateTime modifiedAfter);

        Task<IList<QuickBooksContactHeader>> LoadAllHeaders(IList<string> entityIds);
    }
}
