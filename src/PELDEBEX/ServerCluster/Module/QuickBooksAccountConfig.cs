using System;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The sync settings of an account, one set per kind of record.
    /// </summary>
    [Serializable]
    public class QuickBooksAccountConfig
    {
        public SyncMode SyncMode { get; set; }

        public AccountSyncConfig ContactSyncConfig { get; set; }

        public AccountSyncCategories ContactSyncCategories { get; set; }

        public AccountSyncConfig InvoiceSyncConfig { get; set; }

        public AccountSyncConfig ProjectSyncConfig { get; set; }
    }
}
