using System;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// One side of a header pair: a copy of the record's sync header.
    /// </summary>
    public class EntityHeader<TId>
    {
        public EntityHeader(SyncHeader<TId> syncHeader)
        {
            Id = syncHeader.Id;
            IsRemoved = syncHeader.IsRemoved;
            LastUpdate = syncHeader.LastUpdate;
        }

        public TId Id { get; }

        public bool IsRemoved { get; set; }

        public DateTime? LastUpdate { get; }
    }
}
