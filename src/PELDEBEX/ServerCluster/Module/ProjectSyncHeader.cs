using System;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Sync header of a project: its ticket id.
    /// </summary>
    public class ProjectSyncHeader : SyncHeader<Guid>
    {
        public string TicketId { get; set; }
    }
}
