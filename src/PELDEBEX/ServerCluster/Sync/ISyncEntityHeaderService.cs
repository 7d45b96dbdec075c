using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Loads the headers of one side of a sync and the keys that match a record with one of the
    /// other side.
    /// </summary>
    public interface ISyncEntityHeaderService<TId, THeader> where THeader : SyncHeader<TId>
    {
        void Initialize(SyncConfig syncConfig);

        /// <summary>
        /// The headers changed since the given time, removed ones included.
        /// </summary>
        IDictionary<TId, THeader> LoadAllHeaders(DateTime lastSyncedDateTime);

        IList<string> GetDistinctions(THeader syncHeader);
    }
}
