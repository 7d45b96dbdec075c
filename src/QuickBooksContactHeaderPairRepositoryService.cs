/*
 * Stores, for each QuickBooks account type, the contact links that pair an InfoFlo id with an
 * external id. Every query is scoped by the account type that a subclass supplies. SaveOrUpdate
 * loads any stored pairs that match the incoming pair's InfoFlo id or external id and evicts them.
 * It passes them to ItemMixHelper together with the incoming pair and the two removal flags, and
 * Update then writes out the resulting saves, deletes and removed external ids. MergeContact moves
 * the newest non-New pair of the merged contacts onto the surviving contact by sending a copy back
 * through SaveOrUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;
using Spring.Transaction.Interceptor;
using System.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public abstract class QuickBooksContactHeaderPairRepositoryService : QuickBooksEntityHeaderPairRepositoryService<QuickBooksContactHeaderPair>, IQuickBooksContactHeaderPairRepositoryService
    {
        /// <summary>
        /// Each subclass picks the account type. It filters every query below and is set on each
        /// pair built by CreateNewObjFunc.
        /// </summary>
        protected abstract AccountType QuickBooksAccountType { get; }

        public QuickBooksContactHeaderPairRepositoryService(IQuickBooksContactHeaderPairDao objectDao) : base(objectDao)
        {

        }

        public QuickBooksContactHeaderPairRepositoryService(IQuickBooksContactHeaderPairDao objectDao, IDateTime dateTime) : base(objectDao, dateTime)
        {

        }

        public override IList<QuickBooksContactHeaderPair> LoadAllHeaderPairs()
        {
            // Passes this subclass's account type to the overload that takes one, and copies the
            // result into a list.
            return LoadAllHeaderPairs(QuickBooksAccountType).ToList();
        }

        /// <summary>
        /// RepeatableRead keeps the rows read by the two lookups stable until the changes computed
        /// from them are written.
        /// </summary>
        [Transaction(IsolationLevel.RepeatableRead)]
        public (IList<QuickBooksContactHeaderPair> deltaHeaderPairs, IList<Guid> removedExternalIds) SaveOrUpdate(QuickBooksContactHeaderPair quickBooksContactHeaderPair, bool isInfoFloRemoved, bool isExternalRemoved)
        {
            // An empty InfoFlo id or a null external id means that side has no link, so no query
            // runs and the list stays empty. For example, a pair with only an external id is
            // matched on the external side alone.
            var savedInfoFloHeaderPairs = quickBooksContactHeaderPair.InfoFloId != Guid.Empty
                ? m_objectDao.GetQuery<QuickBooksContactHeaderPair>().Where((m) => m.AccountType == QuickBooksAccountType && m.InfoFloId == quickBooksContactHeaderPair.InfoFloId).ToList()
                : [];
            var savedExternalHeaderPairs = quickBooksContactHeaderPair.ExternalId != null
                ? m_objectDao.GetQuery<QuickBooksContactHeaderPair>().Where((m) => m.AccountType == QuickBooksAccountType && m.ExternalId == quickBooksContactHeaderPair.ExternalId).ToList()
                : [];

            // Each query already filtered on the id, so this takes the first stored match, or null
            // when there is none.
            var savedInfoFloHeaderPair = savedInfoFloHeaderPairs.FirstOrDefault((m) => m.InfoFloId == quickBooksContactHeaderPair.InfoFloId);
            var savedExternalHeaderPair = savedExternalHeaderPairs.FirstOrDefault((m) => m.ExternalId == quickBooksContactHeaderPair.ExternalId);

            if (savedInfoFloHeaderPair != null) Evict(savedInfoFloHeaderPair);
            if (savedExternalHeaderPair != null) Evict(savedExternalHeaderPair);

            // Id1 is the InfoFlo id and id2 is the external id. The helper receives the stored
            // pair for each id, the incoming pair and the two removal flags.
            var bulkResult = ItemMixHelper<QuickBooksContactHeaderPair, Guid, string>.GetChangeList(new ItemMixHelper<QuickBooksContactHeaderPair, Guid, string>.ItemMixHelperConfig()
            {
                GetId1Func = (e) => e == null ? Guid.Empty : e.InfoFloId,
                GetId2Func = (e) => e == null ? null : e.ExternalId,
                ClearId1Func = (e) => {
                    // Clearing a side removes its id and its last-sync time and sets the state
                    // back to New, so that side counts as unsynced again.
                    e.InfoFloId = Guid.Empty;
                    e.InfoFloLastSync = null;
                    e.HeaderPairState = HeaderPairState.New;
                },
                ClearId2Func = (e) =>
                {
                    e.ExternalId = null;
                    e.ExternalLastSync = null;
                    e.HeaderPairState = HeaderPairState.New;
                },
                CreateNewObjFunc = () => new QuickBooksContactHeaderPair()
                {
                    AccountType = QuickBooksAccountType
                },
                RefreshObjFunc = (e, i) =>
                {
                    // Copies each differing field from e into i and reports whether anything
                    // changed. It uses the same field order and checks as Refresh below.
                    bool isRefresh = false;

                    if (i.InfoFloId != e.InfoFloId)
                    {
                        i.InfoFloId = e.InfoFloId;
                        isRefresh = true;
                    }
                    if (i.InfoFloLastSync != e.InfoFloLastSync)
                    {
                        i.InfoFloLastSync = e.InfoFloLastSync;
                        isRefresh = true;
                    }

                    if (i.ExternalId != e.ExternalId)
                    {
                        i.ExternalId = e.ExternalId;
                        isRefresh = true;
                    }
                    if (i.ExternalLastSync != e.ExternalLastSync)
                    {
                        i.ExternalLastSync = e.ExternalLastSync;
                        isRefresh = true;
                    }

                    if (i.HeaderPairState != e.HeaderPairState)
                    {
                        i.HeaderPairState = e.HeaderPairState;
                        isRefresh = true;
                    }

                    if (i.AccountType != e.AccountType)
                    {
                        i.AccountType = e.AccountType;
                        isRefresh = true;
                    }

                    return isRefresh;
                }
            }, savedInfoFloHeaderPair, savedExternalHeaderPair, quickBooksContactHeaderPair, isInfoFloRemoved, isExternalRemoved);

            var saveHeaderPairs = bulkResult.saveHeaderPairs;
            var deleteHeaderPairs = bulkResult.deleteHeaderPairs;
            var removedExternalIds = bulkResult.removedExternalIds;

            // Returns whatever Update returns as the delta pairs, together with the external ids
            // that the helper marked as removed.
            return (Update(saveHeaderPairs, deleteHeaderPairs, removedExternalIds), removedExternalIds);
        }

        [Transaction(IsolationLevel.RepeatableRead)]
        public void MergeContact(Guid ownerId, IList<Guid> mergeInfoFloIds, Guid mergeToInfoFloId) {
            // An empty target id leaves no surviving contact to merge into, so nothing is done.
            if(mergeToInfoFloId == Guid.Empty) return;

            var saveHeaderPairs = m_objectDao.GetQuery<QuickBooksContactHeaderPair>().Where((m) => m.AccountType == QuickBooksAccountType && m.InfoFloId == mergeToInfoFloId).ToList();
            
            // If the target already has any pair past New, that pair is kept and none of the
            // merged contacts' pairs are applied.
            if (saveHeaderPairs.Any((m) => m.HeaderPairState != HeaderPairState.New)) {
                return;
            }
            
            List<QuickBooksContactHeaderPair> checkHeaderPairs = [];
            foreach (var mergeInfoFloIdList in mergeInfoFloIds.Split(2000))
            {
                // Empty ids and the target id itself are dropped from each group, so the target's
                // own pairs never count as merge sources.
                var mergeInfoFloIdListTemp = mergeInfoFloIdList.Where((m) => m != Guid.Empty && m != mergeToInfoFloId).ToList();
                foreach (var checkHeaderPair in m_objectDao.GetQuery<QuickBooksContactHeaderPair>().Where((m) => (m.AccountType == QuickBooksAccountType
                    && mergeInfoFloIdListTemp.Contains(m.InfoFloId))).ToList())
                {
                    checkHeaderPairs.Add(checkHeaderPair);
                }
            }
            
            // Only pairs past New remain, with the newest Timestamp first, so the latest synced
            // link is the one that is carried over.
            checkHeaderPairs = checkHeaderPairs.Where((m) => m.HeaderPairState != HeaderPairState.New).OrderByDescending((m) => m.Timestamp).ToList();
            
            if(checkHeaderPairs.Count > 0)
            {
                // The new object takes every field of the chosen pair through Refresh, and then
                // its InfoFlo id is replaced with the target's. It keeps the source's external id,
                // state and sync times. With both flags false, SaveOrUpdate reconciles it against
                // the stored pairs for the target id and for that external id.
                var saveHeaderPair = new QuickBooksContactHeaderPair()
                {
                };
                Refresh(checkHeaderPairs[0], saveHeaderPair);
                saveHeaderPair.InfoFloId = mergeToInfoFloId;
                SaveOrUpdate(saveHeaderPair, false, false);
            }
        }

        /// <summary>
        /// Copies the InfoFlo id, both last-sync times, the external id, the state and the account
        /// type from e to i wherever they differ. Returns true if any field was written.
        /// </summary>
        bool Refresh(QuickBooksContactHeaderPair e, QuickBooksContactHeaderPair i)
        {
            bool isRefresh = false;

            if (i.InfoFloId != e.InfoFloId)
            {
                i.InfoFloId = e.InfoFloId;
                isRefresh = true;
            }
            if (i.InfoFloLastSync != e.InfoFloLastSync)
            {
                i.InfoFloLastSync = e.InfoFloLastSync;
                isRefresh = true;
            }

            if (i.ExternalId != e.ExternalId)
            {
                i.ExternalId = e.ExternalId;
                isRefresh = true;
            }
            if (i.ExternalLastSync != e.ExternalLastSync)
            {
                i.ExternalLastSync = e.ExternalLastSync;
                isRefresh = true;
            }

            if (i.HeaderPairState != e.HeaderPairState)
            {
                i.HeaderPairState = e.HeaderPairState;
                isRefresh = true;
            }

            if (i.AccountType != e.AccountType)
            {
                i.AccountType = e.AccountType;
                isRefresh = true;
            }

            return isRefresh;
        }
    }
}
