/*
 * Specializes the customer service for QuickBooks Desktop. The same contact entity service is
 * passed to the base class and also kept here, so that Initialize can configure it with the
 * desktop config.
 */
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopCustomerService : QuickBooksCustomerService
    {
        private readonly IQuickBooksDesktopContactEntityService m_quickBooksDesktopContactEntityService;
        public QuickBooksDesktopCustomerService(IQuickBooksContactConverter quickBooksContactConverter, IQuickBooksDesktopContactEntityService quickBooksDesktopContactEntityService)
            : base(quickBooksContactConverter, quickBooksDesktopContactEntityService)
        {
            m_quickBooksDesktopContactEntityService = quickBooksDesktopContactEntityService;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // When syncConfig is not a QuickBooksDesktopConfig, the as cast sends null to the
            // entity service instead of throwing here.
            m_quickBooksDesktopContactEntityService.Initialize(syncConfig as QuickBooksDesktopConfig);
        }
    }
}
