/*
 * Extends the default sync header id pair service for QuickBooks contacts. Each pair is stamped
 * with a Desktop or Online account type, chosen in Initialize from the config's runtime type.
 * Initialize must run before pairs are created or refreshed, because _accountType is set only
 * there. Update returns an empty list when there is nothing to sync. Otherwise it saves the pair
 * through the QuickBooks repository and then refreshes the inherited dictionary from what the
 * repository reports as updated and deleted.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksContactSyncHeaderIdPairService : DefaultSyncHeaderIdPairService<string, QuickBooksContactHeaderPair>
    {
        private readonly IQuickBooksContactHeaderPairRepositoryService _quickBooksContactHeaderPairRepositoryService;
        /// <summary>
        /// This holds the enum's default value until Initialize assigns it.
        /// </summary>
        private AccountType _accountType;

        public QuickBooksContactSyncHeaderIdPairService(IQuickBooksContactHeaderPairRepositoryService quickBooksContactHeaderPairRepositoryService) : base(quickBooksContactHeaderPairRepositoryService)
        {
            _quickBooksContactHeaderPairRepositoryService = quickBooksContactHeaderPairRepositoryService;
        }

        public override void Initialize(SyncConfig config)
        {
            base.Initialize(config);

            // Any config that is not a QuickBooksDesktopConfig, including null, gives
            // QuickBooksOnline.
            _accountType = config is QuickBooksDesktopConfig ? AccountType.QuickBooksDesktop : AccountType.QuickBooksOnline;
        }

        protected override QuickBooksContactHeaderPair CreateFromEntityHeaderPair(BaseSyncHeaderPair<Guid, string> syncHeaderPair)
        {
            var quickBooksContactHeaderIdPair = base.CreateFromEntityHeaderPair(syncHeaderPair);

            quickBooksContactHeaderIdPair.AccountType = _accountType;

            return quickBooksContactHeaderIdPair;
        }

        protected override bool RefreshEntityHeaderPair(BaseHeaderIdPair<Guid, string> oldSyncHeaderPair, BaseHeaderIdPair<Guid, string> newHeaderIdPair)
        {
            var isChanged = base.RefreshEntityHeaderPair(oldSyncHeaderPair, newHeaderIdPair);

            // A pair tagged with the other account type is retagged and reported as changed.
            // Switching between Desktop and Online therefore marks existing pairs for rewrite.
            if (newHeaderIdPair is QuickBooksContactHeaderPair quickBooksContactHeaderPair && quickBooksContactHeaderPair.AccountType != _accountType)
            {
                isChanged = true;
                quickBooksContactHeaderPair.AccountType = _accountType;
            }

            return isChanged;
        }

        public override IEnumerable<BaseHeaderIdPair<Guid, string>> Update(BaseSyncHeaderPair<Guid, string> headerPair)
        {
            if (headerPair == null)
            {
                return new List<BaseHeaderIdPair<Guid, string>>();
            }

            if (headerPair.InfoFloSyncHeader == null && headerPair.ExternalSyncHeader == null)
            {
                return new List<BaseHeaderIdPair<Guid, string>>();
            }

            var (addList, updateList, deleteList) = GetUpdateList(headerPair);

            // When there is no add, update or delete, the repository is never written.
            if (addList.Count + updateList.Count + deleteList.Count == 0)
            {
                return new List<BaseHeaderIdPair<Guid, string>>();
            }

            // A missing header counts as removed. For example, if only the external header is
            // present, isInfoFloRemoved is true and isExternalRemoved comes from that header.
            var isInfoFloRemoved = headerPair.InfoFloSyncHeader?.IsRemoved ?? true;
            var isExternalRemoved = headerPair.ExternalSyncHeader?.IsRemoved ?? true;

            var quickBooksHeaderIdPair = CreateFromEntityHeaderPair(headerPair);

            //  Update the repository first since info flo and external guid may jump
            var (updatedHeaderPairList, deleteHeaderPairList) =
                _quickBooksContactHeaderPairRepositoryService.SaveOrUpdate(quickBooksHeaderIdPair, isInfoFloRemoved, isExternalRemoved);

            // The dictionary is refreshed from the repository's result rather than the input pair,
            // because ids may have changed during the save.
            RefreshDictionary(updatedHeaderPairList, deleteHeaderPairList);
                        
            // Only updated pairs are returned. Deleted pairs just leave the dictionary.
            return updatedHeaderPairList;
        }
    }
}
