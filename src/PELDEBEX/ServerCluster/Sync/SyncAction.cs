namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// What the sync does with a header pair; "from" names the side the change comes from.
    /// </summary>
    public enum SyncAction
    {
        AddFromInfoFlo,
        AddFromExternal,
        UpdateFromInfoFlo,
        UpdateFromExternal,
        DeleteFromInfoFlo,
        DeleteFromExternal,

        /// <summary>
        /// Both sides are gone: only the stored link is dropped.
        /// </summary>
        Unlink
    }
}
