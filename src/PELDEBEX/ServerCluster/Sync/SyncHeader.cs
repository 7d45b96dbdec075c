using System;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// What the sync needs of one record on either side: its id, whether it was deleted and when it
    /// last changed.
    /// </summary>
    public class SyncHeader<TId>
    {
        public virtual TId Id { get; set; }

        public virtual bool IsRemoved { get; set; }

        public virtual DateTime? LastUpdate { get; set; }
    }
}
