using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Whether one kind of record is synced, and which adds, updates and deletes go each way.
    /// </summary>
    [Serializable]
    public class AccountSyncConfig
    {
        public bool IsEnabled { get; set; }

        public bool IsSyncAddFromInfoFlo { get; set; }

        public bool IsSyncUpdateFromInfoFlo { get; set; }

        public bool IsSyncDeleteFromInfoFlo { get; set; }

        public bool IsSyncAddFromExternal { get; set; }

        public bool IsSyncUpdateFromExternal { get; set; }

        public bool IsSyncDeleteFromExternal { get; set; }
    }
}
