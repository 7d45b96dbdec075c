using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Pairs the headers of both sides with the stored links and says what each pair needs.
    /// </summary>
    public interface ISyncHeaderService<TExternalId>
    {
        void Initialize(SyncConfig config);

        IList<BaseSyncHeaderPair<Guid, TExternalId>> LoadSyncHeaderPairs();

        EntityHeader<Guid> CreateInfoFloEntityHeader(SyncHeader<Guid> infoFloSyncHeader);

        EntityHeader<TExternalId> CreateExternalEntityHeader(SyncHeader<TExternalId> externalSyncHeader);

        void UpdateHeaderIdPair(BaseSyncHeaderPair<Guid, TExternalId> headerPair);
    }
}
