/*
 * Repository that exposes only QuickBooks Online invoice header pairs. Loading all pairs delegates
 * to the base filter with the Online account type and materializes the result as a list.
 */
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineInvoiceHeaderPairRepositoryService : QuickBooksEntityHeaderPairRepositoryService<QuickBooksInvoiceHeaderPair>, IQuickBooksInvoiceHeaderPairRepositoryService
    {
        public QuickBooksOnlineInvoiceHeaderPairRepositoryService(IQuickBooksInvoiceHeaderPairDao objectDao) : base(objectDao)
        {
        }

        public override IList<QuickBooksInvoiceHeaderPair> LoadAllHeaderPairs()
        {
            return LoadAllHeaderPairs(AccountType.QuickBooksOnline).ToList();
        }
    }
}
