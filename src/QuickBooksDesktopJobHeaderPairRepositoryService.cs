/*
 * Provides the stored header pairs that link synced records to QuickBooks jobs, limited to
 * QuickBooks Desktop accounts. The base class does the storage work through the injected DAO. The
 * override only fixes the account-type filter and turns the result into a list.
 */
using System.Collections.Generic;
using System.Linq;

using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopJobHeaderPairRepositoryService : QuickBooksEntityHeaderPairRepositoryService<QuickBooksJobHeaderPair>, IQuickBooksJobHeaderPairRepositoryService
    {
        public QuickBooksDesktopJobHeaderPairRepositoryService(IQuickBooksJobHeaderPairDao objectDao) : base(objectDao) { }

        public QuickBooksDesktopJobHeaderPairRepositoryService(IQuickBooksJobHeaderPairDao objectDao, IDateTime dateTime) : base(objectDao, dateTime) { }

        public override IList<QuickBooksJobHeaderPair> LoadAllHeaderPairs()
        {
            return LoadAllHeaderPairs(AccountType.QuickBooksDesktop).ToList();
        }
    }
}
