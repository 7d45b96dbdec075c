/*
 * Turns generic sync header pairs into invoice-product pairs tagged with a QuickBooks account
 * type. Initialize picks the account type from the config, and both the create and refresh
 * overrides then write it onto pairs. Initialize must therefore run before either override; until
 * then the field holds the enum's default value.
 */
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Sync;
using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksInvoiceProductSyncHeaderIdPairService : DefaultSyncHeaderIdPairService<string, QuickBooksInvoiceProductHeaderPair>
    {
        private AccountType _accountType;

        public QuickBooksInvoiceProductSyncHeaderIdPairService(IQuickBooksInvoiceProductHeaderPairRepositoryService quickBooksInvoiceProductHeaderPairRepositoryService) : base(quickBooksInvoiceProductHeaderPairRepositoryService)
        {
        }

        public override void Initialize(SyncConfig config)
        {
            base.Initialize(config);

            // A Desktop config selects Desktop; any other config, including null, selects Online.
            _accountType = config is QuickBooksDesktopConfig ? AccountType.QuickBooksDesktop : AccountType.QuickBooksOnline;
        }

        protected override QuickBooksInvoiceProductHeaderPair CreateFromEntityHeaderPair(BaseSyncHeaderPair<Guid, string> syncHeaderPair)
        {
            QuickBooksInvoiceProductHeaderPair quickBooksInvoiceProductHeaderPair = base.CreateFromEntityHeaderPair(syncHeaderPair);

            quickBooksInvoiceProductHeaderPair.AccountType = _accountType;

            return quickBooksInvoiceProductHeaderPair;
        }

        protected override bool RefreshEntityHeaderPair(BaseHeaderIdPair<Guid, string> oldSyncHeaderPair, BaseHeaderIdPair<Guid, string> newHeaderIdPair)
        {
            bool isRefreshed = base.RefreshEntityHeaderPair(oldSyncHeaderPair, newHeaderIdPair);

            // A stored pair with a different tag, for example Online while this service runs for
            // Desktop, gets the new tag and is reported as refreshed, even when the base found no
            // other change.
            if (newHeaderIdPair is QuickBooksInvoiceProductHeaderPair quickBooksEntityHeaderPair
                && quickBooksEntityHeaderPair.AccountType != _accountType)
            {
                isRefreshed = true;
                quickBooksEntityHeaderPair.AccountType = _accountType;
            }

            return isRefreshed;
        }
    }
}
