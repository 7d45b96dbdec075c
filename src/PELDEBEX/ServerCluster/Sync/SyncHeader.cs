using System;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// What the sync compares of one record: its id, whether it is removed and when it last changed.
    /// </summary>
    public class SyncHeader<TId>
    {
        public virtual TId Id { get; set; }

        public virtual bool IsRemoved { get; set; }

        public virtual DateTime? LastUpdate { get; set; }
    }
}
