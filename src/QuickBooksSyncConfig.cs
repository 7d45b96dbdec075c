using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The settings of one sync run of a QuickBooks account: the owner and the account.
    /// </summary>
    public class QuickBooksSyncConfig : SyncConfig
    {
        public Guid UserId { get; set; }

        public Guid AccountId { get; set; }

        public string AccountName { get; set; }
    }
}
