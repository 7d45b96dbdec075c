using System;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// The outcome of one sync run: the points the next run reads from, and a summary.
    /// </summary>
    public class SyncResult
    {
        public DateTime LastSyncedInfoFloDateTime { get; set; }

        public DateTime LastSyncedExternalDateTime { get; set; }

        public string Result { get; set; }
    }
}
