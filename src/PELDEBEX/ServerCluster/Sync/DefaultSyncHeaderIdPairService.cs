using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Keeps the stored links of one kind of record in memory, indexed by either id, and writes the
    /// link of each synced pair through the repository.
    /// </summary>
    public class DefaultSyncHeaderIdPairService<TExternalId, THeaderIdPair> : ISyncHeaderIdPairService<TExternalId>
        where THeaderIdPair : BaseHeaderIdPair<Guid, TExternalId>, new()
    {
        private readonly ISyncHeaderIdPairRepositoryService<THeaderIdPair> _repository;
        private readonly Dictionary<Guid, THeaderIdPair> _byInfoFloId = new Dictionary<Guid, THeaderIdPair>();
        private readonly Dictionary<TExternalId, THeaderIdPair> _byExternalId = new Dictionary<TExternalId, THeaderIdPair>();

        public DefaultSyncHeaderIdPairService(ISyncHeaderIdPairRepositoryService<THeaderIdPair> repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Loads the stored links only; no link is made or changed here.
        /// </summary>
        public virtual void Initialize(SyncConfig config)
        {
            _byInfoFloId.Clear();
            _byExternalId.Clear();
            RefreshDictionary(_repository.LoadAllHeaderPairs(), new Guid[0]);
        }

        public IEnumerable<BaseHeaderIdPair<Guid, TExternalId>> GetAll()
        {
            return _byInfoFloId.Values.Concat(_byExternalId.Values).Distinct().ToList();
        }

        /// <summary>
        /// The link the pair describes; a side whose header is missing or removed stays unset
        /// and makes the link New.
        /// </summary>
        protected virtual THeaderIdPair CreateFromEntityHeaderPair(BaseSyncHeaderPair<Guid, TExternalId> syncHeaderPair)
        {
            EntityHeader<Guid> infoFlo = syncHeaderPair.InfoFloSyncHeader;
            EntityHeader<TExternalId> external = syncHeaderPair.ExternalSyncHeader;
            return new THeaderIdPair
            {
                InfoFloId = infoFlo == null ? Guid.Empty : infoFlo.Id,
                ExternalId = external == null ? default : external.Id,
                InfoFloLastSync = infoFlo?.LastUpdate,
                ExternalLastSync = external?.LastUpdate,
                HeaderPairState = infoFlo?.IsRemoved == false && external?.IsRemoved == false ? HeaderPairState.Synced : HeaderPairState.New
            };
        }

        /// <summary>
        /// Copies the link fields of the first pair onto the second (the stored one); true when
        /// anything changed.
        /// </summary>
        protected virtual bool RefreshEntityHeaderPair(BaseHeaderIdPair<Guid, TExternalId> oldSyncHeaderPair, BaseHeaderIdPair<Guid, TExternalId> newHeaderIdPair)
        {
            bool isChanged = newHeaderIdPair.InfoFloId != oldSyncHeaderPair.InfoFloId
                || !EqualityComparer<TExternalId>.Default.Equals(newHeaderIdPair.ExternalId, oldSyncHeaderPair.ExternalId)
                || newHeaderIdPair.InfoFloLastSync != oldSyncHeaderPair.InfoFloLastSync
                || newHeaderIdPair.ExternalLastSync != oldSyncHeaderPair.ExternalLastSync
                || newHeaderIdPair.HeaderPairState != oldSyncHeaderPair.HeaderPairState;
            newHeaderIdPair.InfoFloId = oldSyncHeaderPair.InfoFloId;
            newHeaderIdPair.ExternalId = oldSyncHeaderPair.ExternalId;
            newHeaderIdPair.InfoFloLastSync = oldSyncHeaderPair.InfoFloLastSync;
            newHeaderIdPair.ExternalLastSync = oldSyncHeaderPair.ExternalLastSync;
            newHeaderIdPair.HeaderPairState = oldSyncHeaderPair.HeaderPairState;
            return isChanged;
        }

        /// <summary>
        /// Works out, on the links held here, which to add, which to update and which to delete
        /// for the pair; a missing side counts as removed.
        /// </summary>
        protected (List<THeaderIdPair> addList, List<THeaderIdPair> updateList, List<THeaderIdPair> deleteList) GetUpdateList(BaseSyncHeaderPair<Guid, TExternalId> headerPair)
        {
            THeaderIdPair incoming = CreateFromEntityHeaderPair(headerPair);
            _byInfoFloId.TryGetValue(incoming.InfoFloId, out THeaderIdPair savedByInfoFloId);
            THeaderIdPair savedByExternalId = null;
            if (incoming.ExternalId != null) _byExternalId.TryGetValue(incoming.ExternalId, out savedByExternalId);

            var (saveList, deleteList, _) = ItemMixHelper<THeaderIdPair, Guid, TExternalId>.GetChangeList(new ItemMixHelper<THeaderIdPair, Guid, TExternalId>.ItemMixHelperConfig
            {
                GetId1Func = p => p.InfoFloId,
                GetId2Func = p => p.ExternalId,
                ClearId1Func = p =>
                {
                    p.InfoFloId = Guid.Empty;
                    p.InfoFloLastSync = null;
                    p.HeaderPairState = HeaderPairState.New;
                },
                ClearId2Func = p =>
                {
                    p.ExternalId = default;
                    p.ExternalLastSync = null;
                    p.HeaderPairState = HeaderPairState.New;
                },
                CreateNewObjFunc = () => new THeaderIdPair(),
                RefreshObjFunc = RefreshEntityHeaderPair
            }, savedByInfoFloId, savedByExternalId, incoming,
                headerPair.InfoFloSyncHeader?.IsRemoved ?? true, headerPair.ExternalSyncHeader?.IsRemoved ?? true);

            return (saveList.Where(p => p.Version == 0).ToList(), saveList.Where(p => p.Version != 0).ToList(), deleteList.ToList());
        }

        /// <summary>
        /// Drops the links held for the updated rows (by row id) and for the removed InfoFlo ids,
        /// and any link whose ids no longer match its keys, then holds the updated rows.
        /// </summary>
        protected void RefreshDictionary(IEnumerable<THeaderIdPair> updatedHeaderPairs, IEnumerable<Guid> removedIds)
        {
            List<THeaderIdPair> updated = updatedHeaderPairs.ToList();
            var rowIds = new HashSet<Guid>(updated.Select(p => p.Id));
            foreach (Guid removedId in removedIds)
            {
                if (_byInfoFloId.TryGetValue(removedId, out THeaderIdPair removed)) rowIds.Add(removed.Id);
            }
            foreach (Guid key in _byInfoFloId.Where(e => rowIds.Contains(e.Value.Id) || e.Value.InfoFloId != e.Key).Select(e => e.Key).ToList())
            {
                _byInfoFloId.Remove(key);
            }
            foreach (TExternalId key in _byExternalId.Where(e => rowIds.Contains(e.Value.Id) || !EqualityComparer<TExternalId>.Default.Equals(e.Value.ExternalId, e.Key)).Select(e => e.Key).ToList())
            {
                _byExternalId.Remove(key);
            }
            foreach (THeaderIdPair pair in updated)
            {
                if (pair.InfoFloId != Guid.Empty) _byInfoFloId[pair.InfoFloId] = pair;
                if (!pair.ExternalId.IsDefault()) _byExternalId[pair.ExternalId] = pair;
            }
        }

        /// <summary>
        /// Writes the pair's link; returns the links saved, never null.
        /// </summary>
        public virtual IEnumerable<BaseHeaderIdPair<Guid, TExternalId>> Update(BaseSyncHeaderPair<Guid, TExternalId> headerPair)
        {
            var (addList, updateList, deleteList) = GetUpdateList(headerPair);
            List<THeaderIdPair> saved = addList.Select(_repository.Save).Concat(updateList.Select(_repository.Update)).ToList();
            deleteList.ForEach(_repository.Delete);
            RefreshDictionary(saved, new Guid[0]);
            return saved;
        }
    }
}
