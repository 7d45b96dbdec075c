using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.ServerCluster.Common;


namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Passes one run's two services, start times and field mappings to the engine; SrcFrom is
    /// local time and DestFrom is UTC.
    /// </summary>
    public class QuickBooksSyncParam
    {
        public IQuickBooksSyncService SyncSrc { get; set; }
        public IInfoFloSyncService SyncDest { get; set; }

        public DateTime SrcFrom { get; set; }
        public DateTime DestFrom { get; set; }
        public Guid UserId { get; set; }
        public Dictionary<String, List<String>> Mappings { get; set; }
    }
}
