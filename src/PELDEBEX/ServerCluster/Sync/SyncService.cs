using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Extensions.Logging;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Two-way sync of one kind of record: each pair the header service finds is added, updated or
    /// deleted on the other side as the config's flags allow, and its link is stored. A failing
    /// record is logged and counted, and the others go on.
    /// </summary>
    public abstract class SyncService<TExternalId, TInfoFlo, TExternal> : ISyncService
        where TInfoFlo : class
        where TExternal : class
    {
        private static readonly ILogger Logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly ISyncEntityConvertService<TExternalId, TInfoFlo, TExternal> _syncEntityConvertService;
        private readonly ISyncEntityService<Guid, TInfoFlo> _infoFloEntityService;
        private readonly ISyncEntityService<TExternalId, TExternal> _externalEntityService;
        private readonly ISyncHeaderService<TExternalId> _syncHeaderService;

        protected SyncService(
            ISyncEntityConvertService<TExternalId, TInfoFlo, TExternal> syncEntityConvertService,
            ISyncEntityService<Guid, TInfoFlo> infoFloEntityService,
            ISyncEntityService<TExternalId, TExternal> externalEntityService,
            ISyncHeaderService<TExternalId> syncHeaderService)
        {
            _syncEntityConvertService = syncEntityConvertService;
            _infoFloEntityService = infoFloEntityService;
            _externalEntityService = externalEntityService;
            _syncHeaderService = syncHeaderService;
        }

        protected abstract string GetDisplayName(TInfoFlo infoFloEntity);

        protected abstract string GetDisplayName(TExternal externalEntity);

        protected abstract string EntityType { get; }

        protected abstract string ExternalName { get; }

        /// <summary>
        /// The external side resumes from the latest change time it delivered, unless a record
        /// failed: then it stays where it was, so the record is read again next time.
        /// </summary>
        public virtual SyncResult Sync(SyncConfig syncConfig, IProgress<AsyncRequestProgress> progress = null, CancellationToken token = default)
        {
            DateTime startTime = DateTime.UtcNow;
            // The entity services come first: some header loads use what they set up.
            _syncEntityConvertService.Initialize(syncConfig);
            _infoFloEntityService.Initialize(syncConfig);
            _externalEntityService.Initialize(syncConfig);
            _syncHeaderService.Initialize(syncConfig);

            IList<BaseSyncHeaderPair<Guid, TExternalId>> pairs = _syncHeaderService.LoadSyncHeaderPairs();
            DateTime lastExternalDateTime = pairs.Select(p => p.ExternalSyncHeader?.LastUpdate ?? DateTime.MinValue)
                .Concat(new[] { syncConfig.LastSyncedExternalDateTime }).Max();
            int syncedCount = 0, failedCount = 0;
            for (int i = 0; i < pairs.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    string message = Sync(syncConfig, pairs[i]);
                    if (message == null) continue;
                    syncedCount++;
                    progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running, i + 1, pairs.Count, message));
                }
                catch (Exception e)
                {
                    failedCount++;
                    Logger.LogError(e, "{EntityType} {Action} failed", EntityType, pairs[i].SyncAction);
                    progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running, i + 1, pairs.Count, $"{EntityType} {pairs[i].SyncAction} failed: {e.Message}"));
                }
            }

            return new SyncResult
            {
                LastSyncedInfoFloDateTime = startTime,
                LastSyncedExternalDateTime = failedCount == 0 ? lastExternalDateTime : syncConfig.LastSyncedExternalDateTime,
                Result = $"{EntityType}: {syncedCount} synced, {failedCount} failed"
            };
        }

        /// <summary>
        /// Carries out one pair; returns what was done, or null when the config's flag or the
        /// converter leaves it out.
        /// </summary>
        private string Sync(SyncConfig syncConfig, BaseSyncHeaderPair<Guid, TExternalId> pair)
        {
            switch (pair.SyncAction)
            {
                case SyncAction.AddFromExternal when syncConfig.IsSyncAddFromExternal:
                case SyncAction.UpdateFromExternal when syncConfig.IsSyncUpdateFromExternal:
                {
                    TExternal external = _externalEntityService.Get(pair.ExternalSyncHeader.Id);
                    TInfoFlo current = pair.InfoFloSyncHeader == null ? null : _infoFloEntityService.Get(pair.InfoFloSyncHeader.Id);
                    TInfoFlo infoFlo = _syncEntityConvertService.ConvertExternalToInfoFlo(syncConfig, external, current);
                    if (infoFlo == null) return null;
                    infoFlo = current == null ? _infoFloEntityService.Save(infoFlo) : _infoFloEntityService.Update(infoFlo);
                    // The saved record's own change time is at or before now.
                    pair.InfoFloSyncHeader = _syncHeaderService.CreateInfoFloEntityHeader(
                        new SyncHeader<Guid> { Id = (Guid)infoFlo.GetValue("Id"), LastUpdate = DateTime.UtcNow });
                    _syncHeaderService.UpdateHeaderIdPair(pair);
                    return $"{(current == null ? "Added" : "Updated")} {EntityType} '{GetDisplayName(infoFlo)}' from {ExternalName}";
                }
                case SyncAction.AddFromInfoFlo when syncConfig.IsSyncAddFromInfoFlo:
                case SyncAction.UpdateFromInfoFlo when syncConfig.IsSyncUpdateFromInfoFlo:
                {
                    TInfoFlo infoFlo = _infoFloEntityService.Get(pair.InfoFloSyncHeader.Id);
                    TExternal current = pair.ExternalSyncHeader == null ? null : _externalEntityService.Get(pair.ExternalSyncHeader.Id);
                    TExternal external = _syncEntityConvertService.ConvertInfoFloToExternal(syncConfig, infoFlo, current);
                    if (external == null) return null;
                    external = current == null ? _externalEntityService.Save(external) : _externalEntityService.Update(external);
                    if (external == null) return null;
                    // The external record's own change time, as its next header load reports it.
                    pair.ExternalSyncHeader = _syncHeaderService.CreateExternalEntityHeader(new SyncHeader<TExternalId>
                    {
                        Id = (TExternalId)external.GetValue("Id"),
                        LastUpdate = (DateTime)external.GetValue("Timestamp")
                    });
                    _syncHeaderService.UpdateHeaderIdPair(pair);
                    return $"{(current == null ? "Added" : "Updated")} {EntityType} '{GetDisplayName(external)}' to {ExternalName}";
                }
                case SyncAction.DeleteFromInfoFlo when syncConfig.IsSyncDeleteFromInfoFlo:
                    _externalEntityService.Delete(pair.ExternalSyncHeader.Id);
                    pair.ExternalSyncHeader.IsRemoved = true;
                    _syncHeaderService.UpdateHeaderIdPair(pair);
                    return $"Deleted {EntityType} {pair.ExternalSyncHeader.Id} in {ExternalName}";
                case SyncAction.DeleteFromExternal when syncConfig.IsSyncDeleteFromExternal:
                    _infoFloEntityService.Delete(pair.InfoFloSyncHeader.Id);
                    // The InfoFlo side may keep the record (companies stay), so the link keeps it
                    // until a load shows it gone; a kept record is then not added back.
                    _syncHeaderService.UpdateHeaderIdPair(pair);
                    return $"Deleted {EntityType} {pair.InfoFloSyncHeader.Id}, removed in {ExternalName}";
                case SyncAction.Unlink:
                    _syncHeaderService.UpdateHeaderIdPair(pair);
                    return null;
                default:
                    return null;
            }
        }
    }
}
