using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The jobs of a QuickBooks account.
    /// </summary>
    public interface IQuickBooksJobEntityService : IQuickBooksEntityService<QuickBooksJob>
    {
        Task<IList<QuickBooksJobtHeader>> LoadAll(DateTime modifiedAfter);
    }
}
