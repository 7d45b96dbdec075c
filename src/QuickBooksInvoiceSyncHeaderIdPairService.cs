/*
 * Keeps invoice header id pairs tagged with the QuickBooks account type they belong to. Initialize
 * must run first because it records the account type from the config. Both newly created pairs and
 * refreshed pairs are then stamped with that type.
 */
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksInvoiceSyncHeaderIdPairService : DefaultSyncHeaderIdPairService<string, QuickBooksInvoiceHeaderPair>
    {
        private AccountType accountType;

        public QuickBooksInvoiceSyncHeaderIdPairService(IQuickBooksInvoiceHeaderPairRepositoryService quickBooksInvoiceHeaderPairRepositoryService) : base(quickBooksInvoiceHeaderPairRepositoryService)
        {
        }

        public override void Initialize(SyncConfig config)
        {
            base.Initialize(config);
            // Any config that is not a QuickBooksDesktopConfig, null included, falls through to
            // Online.
            accountType = config is QuickBooksDesktopConfig ? AccountType.QuickBooksDesktop : AccountType.QuickBooksOnline;
        }

        protected override QuickBooksInvoiceHeaderPair CreateFromEntityHeaderPair(BaseSyncHeaderPair<System.Guid, string> syncHeaderPair)
        {
            var entityheaderPair = base.CreateFromEntityHeaderPair(syncHeaderPair);
            entityheaderPair.AccountType = accountType;
            return entityheaderPair;
        }

        protected override bool RefreshEntityHeaderPair(BaseHeaderIdPair<System.Guid, string> oldSyncHeaderPair, BaseHeaderIdPair<System.Guid, string> newHeaderIdPair)
        {
            var shouldUpdate = base.RefreshEntityHeaderPair(oldSyncHeaderPair, newHeaderIdPair);
            var quickBooksInvoiceHeaderPair = newHeaderIdPair as QuickBooksInvoiceHeaderPair;
            // A pair stored under the other account type counts as changed. For example, an Online
            // pair refreshed under a Desktop config is switched to Desktop, and true is returned
            // even if the base comparison found no difference.
            if (quickBooksInvoiceHeaderPair != null && quickBooksInvoiceHeaderPair.AccountType != accountType)
            {
                shouldUpdate = true;
                quickBooksInvoiceHeaderPair.AccountType = accountType;
            }

            return shouldUpdate;
        }
    }
}
