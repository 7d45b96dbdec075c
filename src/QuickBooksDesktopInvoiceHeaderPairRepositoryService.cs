/*
 * Repository that exposes only QuickBooks Desktop invoice header pairs. Loading all pairs
 * delegates to the base filter with the Desktop account type and materializes the result as a
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopInvoiceHeaderPairRepositoryService : QuickBooksEntityHeaderPairRepositoryService<QuickBooksInvoiceHeaderPair>, IQuickBooksInvoiceHeaderPairRepositoryService
    {
        public QuickBooksDesktopInvoiceHeaderPairRepositoryService(IQuickBooksInvoiceHeaderPairDao objectDao) : base(objectDao)
        {
        }

        public override IList<QuickBooksInvoiceHeaderPair> LoadAllHeaderPairs()
        {
            return LoadAllHeaderPairs(AccountType.QuickBooksDesktop).ToList();
        }
    }
}
