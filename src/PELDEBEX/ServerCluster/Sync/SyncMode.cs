namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Which side wins when a record changed on both sides since the last sync.
    /// </summary>
    public enum SyncMode
    {
        TwoWay,
        InfoFloWins,
        ExternalWins
    }
}
