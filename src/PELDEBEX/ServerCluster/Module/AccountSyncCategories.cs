using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The categories whose contacts are synced, and the one new contacts are put in.
    /// </summary>
    [Serializable]
    public class AccountSyncCategories
    {
        public IList<Guid> CategoryIds { get; set; } = new List<Guid>();

        public Guid DefaultCategoryId { get; set; }
    }
}
