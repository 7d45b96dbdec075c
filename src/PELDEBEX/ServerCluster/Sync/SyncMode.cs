namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// How an account syncs.
    /// </summary>
    public enum SyncMode
    {
        TwoWay
    }
}
