using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Module;


namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// One sync step: its sync service, its record kind and how its settings are read from an
    /// account. SrcFrom is local time and DestFrom is UTC.
    /// </summary>
    public class QuickBooksSyncParam
    {
        public ISyncService SyncService { get; set; }
        public QuickbooksSyncType QuickBooksSyncType { get; set; }
        public Func<AccountBase, SyncConfig> AccountSyncConfigFunc { get; set; }

        public DateTime SrcFrom { get; set; }
        public DateTime DestFrom { get; set; }
        public Guid UserId { get; set; }
        public Dictionary<String, List<String>> Mappings { get; set; }
    }
}
