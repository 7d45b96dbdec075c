using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// The links of one kind of record during a run.
    /// </summary>
    public interface ISyncHeaderIdPairService<TExternalId>
    {
        void Initialize(SyncConfig config);

        IEnumerable<BaseHeaderIdPair<Guid, TExternalId>> GetAll();

        /// <summary>
        /// Stores the link of a synced pair; returns the links written.
        /// </summary>
        IEnumerable<BaseHeaderIdPair<Guid, TExternalId>> Update(BaseSyncHeaderPair<Guid, TExternalId> headerPair);
    }
}
