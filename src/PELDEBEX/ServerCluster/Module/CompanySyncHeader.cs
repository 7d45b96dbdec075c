using System;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Sync header of a company: its name.
    /// </summary>
    public class CompanySyncHeader : SyncHeader<Guid>
    {
        public string Name { get; set; }
    }
}
