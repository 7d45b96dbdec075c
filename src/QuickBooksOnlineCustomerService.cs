/*
 * Specializes the customer service for QuickBooks Online. The online contact entity service goes
 * to the base class and is kept here, so that Initialize can authorize it with the online config.
 */
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineCustomerService : QuickBooksCustomerService
    {
        private readonly IQuickBooksOnlineContactEntityService m_quickBooksOnlineContactEntityService;
        public QuickBooksOnlineCustomerService(IQuickBooksContactConverter quickBooksContactConverter, IQuickBooksOnlineContactEntityService quickBooksOnlineContactEntityService)
            : base(quickBooksContactConverter, quickBooksOnlineContactEntityService)
        {
            m_quickBooksOnlineContactEntityService = quickBooksOnlineContactEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // The call blocks until authorization completes. A config that is not a
            // QuickBooksOnlineConfig reaches Authorize as null through the as cast.
            m_quickBooksOnlineContactEntityService.Authorize(syncConfig as QuickBooksOnlineConfig).GetAwaiter().GetResult();
        }
    }
}
