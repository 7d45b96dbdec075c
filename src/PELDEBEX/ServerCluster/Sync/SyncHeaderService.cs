/*
 * Builds the list of header pairs a sync run acts on, each with the action it needs. Headers of
 * both sides changed since their last synced times are loaded, then every stored link is resolved
 * against them and given an action from removal flags and change times; links unchanged on both
 * sides are dropped. Unlinked live records are then matched by case-insensitive distinction keys,
 * and the unmatched ones become adds on the other side. Initialize must run before
 * LoadSyncHeaderPairs, since the config it stores supplies the load times and the sync mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Pairs the InfoFlo headers with the external ones: first through the stored links, then
    /// unlinked records by their distinctions; what is left is added to the other side.
    /// </summary>
    public abstract class SyncHeaderService<TExternalId, TInfoFloHeader, TExternalHeader> : ISyncHeaderService<TExternalId>
        where TInfoFloHeader : SyncHeader<Guid>
        where TExternalHeader : SyncHeader<TExternalId>
    {
        private readonly ISyncEntityHeaderService<Guid, TInfoFloHeader> _infoFloHeaderService;
        private readonly ISyncEntityHeaderService<TExternalId, TExternalHeader> _externalHeaderService;
        private readonly ISyncHeaderIdPairService<TExternalId> _syncHeaderIdPairService;
        /// <summary>
        /// Set by Initialize; LoadSyncHeaderPairs and GetWinner read it, so calling them first
        /// fails on null.
        /// </summary>
        private SyncConfig _config;

        protected SyncHeaderService(
            ISyncEntityHeaderService<Guid, TInfoFloHeader> infoFloHeaderService,
            ISyncEntityHeaderService<TExternalId, TExternalHeader> externalHeaderService,
            ISyncHeaderIdPairService<TExternalId> syncHeaderIdPairService)
        {
            _infoFloHeaderService = infoFloHeaderService;
            _externalHeaderService = externalHeaderService;
            _syncHeaderIdPairService = syncHeaderIdPairService;
        }

        public virtual void Initialize(SyncConfig config)
        {
            _config = config;
            _infoFloHeaderService.Initialize(config);
            _externalHeaderService.Initialize(config);
            _syncHeaderIdPairService.Initialize(config);
        }

        /// <summary>
        /// Virtual so a subclass can return its own header type; every header this class puts into
        /// a pair is made through this method or CreateExternalEntityHeader.
        /// </summary>
        public virtual EntityHeader<Guid> CreateInfoFloEntityHeader(SyncHeader<Guid> infoFloSyncHeader)
        {
            return new EntityHeader<Guid>(infoFloSyncHeader);
        }

        public virtual EntityHeader<TExternalId> CreateExternalEntityHeader(SyncHeader<TExternalId> externalSyncHeader)
        {
            return new EntityHeader<TExternalId>(externalSyncHeader);
        }

        /// <summary>
        /// Splits the InfoFlo headers to add into those added to the external side and those
        /// handed elsewhere; by default all are added.
        /// </summary>
        protected virtual (List<BaseSyncHeaderPair<Guid, TExternalId>>, List<BaseSyncHeaderPair<Guid, TExternalId>>) PostProcessAddFromInfoFloList(List<BaseSyncHeaderPair<Guid, TExternalId>> addFromInfoFloList)
        {
            // The second list is discarded by LoadSyncHeaderPairs; returning null for the first
            // adds no InfoFlo records at all.
            return (addFromInfoFloList, new List<BaseSyncHeaderPair<Guid, TExternalId>>());
        }

        public void UpdateHeaderIdPair(BaseSyncHeaderPair<Guid, TExternalId> headerPair)
        {
            // The links that Update reports as written are not used here.
            _syncHeaderIdPairService.Update(headerPair);
        }

        /// <summary>
        /// Every pair that needs work; unchanged linked pairs are left out.
        /// </summary>
        public IList<BaseSyncHeaderPair<Guid, TExternalId>> LoadSyncHeaderPairs()
        {
            // Each side is loaded from its own last synced time, so each dictionary holds only
            // records changed since then, removed ones included.
            IDictionary<Guid, TInfoFloHeader> infoFloHeaders = _infoFloHeaderService.LoadAllHeaders(_config.LastSyncedInfoFloDateTime);
            IDictionary<TExternalId, TExternalHeader> externalHeaders = _externalHeaderService.LoadAllHeaders(_config.LastSyncedExternalDateTime);
            var pairs = new List<BaseSyncHeaderPair<Guid, TExternalId>>();
            // Ids named by any link, whether or not the link gets an action, so the matching step
            // below never pairs them again.
            var linkedInfoFloIds = new HashSet<Guid>();
            var linkedExternalIds = new HashSet<TExternalId>();

            foreach (BaseHeaderIdPair<Guid, TExternalId> link in _syncHeaderIdPairService.GetAll())
            {
                linkedInfoFloIds.Add(link.InfoFloId);
                // When IsDefault holds for the external id, it is not recorded, and FindHeader
                // gives a null external header, which GetLinkedAction counts as removed.
                if (!link.ExternalId.IsDefault()) linkedExternalIds.Add(link.ExternalId);
                var pair = new BaseSyncHeaderPair<Guid, TExternalId>
                {
                    InfoFloSyncHeader = FindHeader(infoFloHeaders, link.InfoFloId, link.InfoFloLastSync, _config.LastSyncedInfoFloDateTime, CreateInfoFloEntityHeader),
                    ExternalSyncHeader = FindHeader(externalHeaders, link.ExternalId, link.ExternalLastSync, _config.LastSyncedExternalDateTime, CreateExternalEntityHeader)
                };
                SyncAction? action = GetLinkedAction(pair, link);
                // Both sides unchanged: the link gets no action and is left out of the result.
                if (action == null) continue;
                pair.SyncAction = action.Value;
                pairs.Add(pair);
            }

            // Only live InfoFlo records that no link names can be matched or added; a removed
            // unlinked record needs nothing.
            List<TInfoFloHeader> newInfoFloHeaders = infoFloHeaders.Values.Where(h => !h.IsRemoved && !linkedInfoFloIds.Contains(h.Id)).ToList();
            var candidates = new Dictionary<string, List<TInfoFloHeader>>(StringComparer.OrdinalIgnoreCase);
            foreach (TInfoFloHeader header in newInfoFloHeaders)
            {
                // Blank keys are skipped and a record's repeated keys count once; keys compare
                // ignoring case, so one key may list several records.
                foreach (string key in _infoFloHeaderService.GetDistinctions(header).Where(k => !string.IsNullOrWhiteSpace(k)).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    if (!candidates.TryGetValue(key, out List<TInfoFloHeader> list)) candidates[key] = list = new List<TInfoFloHeader>();
                    list.Add(header);
                }
            }

            // An unlinked external record is matched by its first key that names exactly one
            // unmatched InfoFlo record; a matched pair is synced as if both sides had changed.
            var matchedInfoFloIds = new HashSet<Guid>();
            foreach (TExternalHeader header in externalHeaders.Values.Where(h => !h.IsRemoved && !linkedExternalIds.Contains(h.Id)))
            {
                // Keys are tried in the order GetDistinctions returns them, and already matched
                // records are dropped from each list before counting. Example: key K1 lists
                // records A and B, key K2 lists B; with nothing matched, K1 gives two and is
                // passed over, K2 gives B.
                TInfoFloHeader match = _externalHeaderService.GetDistinctions(header)
                    .Where(k => k != null && candidates.ContainsKey(k))
                    .Select(k => candidates[k].Where(h => !matchedInfoFloIds.Contains(h.Id)).ToList())
                    .FirstOrDefault(l => l.Count == 1)?[0];
                // With no match, the external record is added on the InfoFlo side.
                var pair = new BaseSyncHeaderPair<Guid, TExternalId> { ExternalSyncHeader = CreateExternalEntityHeader(header), SyncAction = SyncAction.AddFromExternal };
                if (match != null)
                {
                    matchedInfoFloIds.Add(match.Id);
                    pair.InfoFloSyncHeader = CreateInfoFloEntityHeader(match);
                    // A matched pair counts as changed on both sides, so the sync mode, or in
                    // two-way mode the later LastUpdate, picks the direction.
                    pair.SyncAction = GetWinner(pair);
                }
                pairs.Add(pair);
            }

            // Records claimed by a match are not added again; the rest go through
            // PostProcessAddFromInfoFloList and end up after all linked and external pairs.
            var (addFromInfoFloList, _) = PostProcessAddFromInfoFloList(newInfoFloHeaders.Where(h => !matchedInfoFloIds.Contains(h.Id))
                .Select(h => new BaseSyncHeaderPair<Guid, TExternalId> { InfoFloSyncHeader = CreateInfoFloEntityHeader(h), SyncAction = SyncAction.AddFromInfoFlo })
                .ToList());
            if (addFromInfoFloList != null) pairs.AddRange(addFromInfoFloList);
            return pairs;
        }

        /// <summary>
        /// The header of a linked record. A load from MinSyncDate holds every record, so a missing
        /// one is gone; a later load holds only the changed ones, so a missing one is unchanged
        /// since its last sync.
        /// </summary>
        private static EntityHeader<TId> FindHeader<TId, THeader>(IDictionary<TId, THeader> headers, TId id, DateTime? lastSync,
            DateTime loadedSince, Func<SyncHeader<TId>, EntityHeader<TId>> create) where THeader : SyncHeader<TId>
        {
            // A link side with no id gives no header.
            if (id.IsDefault()) return null;
            // Found in the load: the record changed since loadedSince.
            if (headers.TryGetValue(id, out THeader header)) return create(header);
            // Not in the load: the header takes the link's own last sync time, so GetLinkedAction
            // sees it as unchanged unless that time is null; it counts as removed only when the
            // load began at or before MinSyncDate.
            return create(new SyncHeader<TId> { Id = id, LastUpdate = lastSync, IsRemoved = loadedSince <= Constants.MinSyncDate });
        }

        private SyncAction? GetLinkedAction(BaseSyncHeaderPair<Guid, TExternalId> pair, BaseHeaderIdPair<Guid, TExternalId> link)
        {
            // A side with no header counts as removed.
            bool isInfoFloRemoved = pair.InfoFloSyncHeader?.IsRemoved ?? true;
            bool isExternalRemoved = pair.ExternalSyncHeader?.IsRemoved ?? true;
            // Both sides gone: only the stored link is dropped.
            if (isInfoFloRemoved && isExternalRemoved) return SyncAction.Unlink;
            // InfoFlo side gone while the external record is live: the change comes from InfoFlo,
            // so the external record is deleted.
            if (isInfoFloRemoved) return SyncAction.DeleteFromInfoFlo;
            if (isExternalRemoved) return SyncAction.DeleteFromExternal;
            // A side has changed when the link has no last sync time or its LastUpdate is later; a
            // null LastUpdate compares false. Example: link at 10:00 and header at 10:05 gives
            // changed, header at 10:00 gives unchanged.
            bool isInfoFloChanged = link.InfoFloLastSync == null || pair.InfoFloSyncHeader.LastUpdate > link.InfoFloLastSync;
            bool isExternalChanged = link.ExternalLastSync == null || pair.ExternalSyncHeader.LastUpdate > link.ExternalLastSync;
            if (isInfoFloChanged && isExternalChanged) return GetWinner(pair);
            if (isInfoFloChanged) return SyncAction.UpdateFromInfoFlo;
            if (isExternalChanged) return SyncAction.UpdateFromExternal;
            // Neither side changed: null, and the caller skips the pair.
            return null;
        }

        /// <summary>
        /// Both sides changed: the mode picks the side, and in two-way mode the later change wins.
        /// </summary>
        private SyncAction GetWinner(BaseSyncHeaderPair<Guid, TExternalId> pair)
        {
            switch (_config.SyncMode)
            {
                case SyncMode.InfoFloWins:
                    return SyncAction.UpdateFromInfoFlo;
                case SyncMode.ExternalWins:
                    return SyncAction.UpdateFromExternal;
                default:
                    // Two-way, or any other mode value: the external side wins only when strictly
                    // later, so equal times or a null time on either side give UpdateFromInfoFlo.
                    // Example: external 10:05 against InfoFlo 10:03 gives UpdateFromExternal.
                    return pair.ExternalSyncHeader.LastUpdate > pair.InfoFloSyncHeader.LastUpdate ? SyncAction.UpdateFromExternal : SyncAction.UpdateFromInfoFlo;
            }
        }
    }
}
