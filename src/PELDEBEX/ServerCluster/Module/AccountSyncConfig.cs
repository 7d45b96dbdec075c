namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Whether an account syncs one kind of record, and which changes go each way.
    /// </summary>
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
