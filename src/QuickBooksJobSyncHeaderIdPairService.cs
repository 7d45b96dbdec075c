/*
 * Keeps job header pairs tagged with the QuickBooks account type of the current sync. Initialize
 * picks the type from the config, each newly created pair receives it, and a refreshed pair whose
 * stored type differs is retagged and reported as changed.
 */
using System;

using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksJobSyncHeaderIdPairService : DefaultSyncHeaderIdPairService<string, QuickBooksJobHeaderPair>
    {
        /// <summary>
        /// Set by Initialize; any config other than QuickBooksDesktopConfig counts as QuickBooks
        /// Online.
        /// </summary>
        private AccountType AccountType;

        public QuickBooksJobSyncHeaderIdPairService(IQuickBooksJobHeaderPairRepositoryService quickBooksJobHeaderPairRepositoryService) : base(quickBooksJobHeaderPairRepositoryService)
        {
        }

        public override void Initialize(SyncConfig config)
        {
            base.Initialize(config);
            AccountType = config is QuickBooksDesktopConfig ? AccountType.QuickBooksDesktop : AccountType.QuickBooksOnline;
        }

        protected override QuickBooksJobHeaderPair CreateFromEntityHeaderPair(BaseSyncHeaderPair<Guid, string> syncHeaderPair)
        {
            var entity = base.CreateFromEntityHeaderPair(syncHeaderPair);
            entity.AccountType = AccountType;
            return entity;
        }

        protected override bool RefreshEntityHeaderPair(BaseHeaderIdPair<Guid, string> oldSyncHeaderPair, BaseHeaderIdPair<Guid, string> newHeaderIdPair)
        {
            var entityChanged = base.RefreshEntityHeaderPair(oldSyncHeaderPair, newHeaderIdPair);
            var quickBooksJobHeaderIdPair = newHeaderIdPair as QuickBooksJobHeaderPair;
            // For example, a pair stored as Online and refreshed under a desktop config is set to
            // Desktop, and the method returns true even if the base found no other change. A pair
            // that is not a job header pair keeps the base result.
            if (quickBooksJobHeaderIdPair != null && quickBooksJobHeaderIdPair.AccountType != AccountType)
            {
                entityChanged = true;
                quickBooksJobHeaderIdPair.AccountType = AccountType;
            }
            return entityChanged;
        }
    }
}
