namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// The headers of one record on both sides, either of which may be missing, and what to do
    /// with them.
    /// </summary>
    public class BaseSyncHeaderPair<TInfoFloId, TExternalId>
    {
        public EntityHeader<TInfoFloId> InfoFloSyncHeader { get; set; }

        public EntityHeader<TExternalId> ExternalSyncHeader { get; set; }

        public SyncAction SyncAction { get; set; }
    }
}
