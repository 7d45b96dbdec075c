using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A QuickBooks account of a user, with how often the monitor checks it.
    /// </summary>
    [Serializable]
    public abstract class AccountBase : ObjectBase
    {
        public Guid OwnerId { get; set; }

        public abstract AccountType Type { get; }

        public bool Enabled { get; set; }

        public int CheckIntervalBySeconds { get; set; }
    }
}
