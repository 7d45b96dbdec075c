/*
 * Repository for QuickBooks contact header pairs fixed to the Desktop account type. Both
 * constructors pass straight to the base class, and the second also supplies an IDateTime.
 */
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopContactHeaderPairRepositoryService : QuickBooksContactHeaderPairRepositoryService
    {
        public QuickBooksDesktopContactHeaderPairRepositoryService(IQuickBooksContactHeaderPairDao objectDao) : base(objectDao)
        {
        }

        public QuickBooksDesktopContactHeaderPairRepositoryService(IQuickBooksContactHeaderPairDao objectDao, IDateTime dateTime) : base(objectDao, dateTime)
        {
        }

        protected override AccountType QuickBooksAccountType => AccountType.QuickBooksDesktop;
    }
}
