using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// The stored link of a record on both sides, with each side's change time at the last sync.
    /// An unset id (empty or null) means that side was removed.
    /// </summary>
    public class BaseHeaderIdPair<TInfoFloId, TExternalId> : ObjectBase
    {
        public TInfoFloId InfoFloId { get; set; }

        public TExternalId ExternalId { get; set; }

        public DateTime? InfoFloLastSync { get; set; }

        public DateTime? ExternalLastSync { get; set; }

        public HeaderPairState HeaderPairState { get; set; }
    }
}
