namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Whether a stored link joins two live records (Synced) or only one side is left (New).
    /// </summary>
    public enum HeaderPairState
    {
        New,
        Synced
    }
}
