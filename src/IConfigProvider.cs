using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Builds a step's sync config from an account and keeps each step's last result.
    /// </summary>
    public interface IConfigProvider
    {
        SyncConfig GetConfig(AccountBase account, QuickbooksSyncType syncType, SyncConfig baseSyncConfig);

        void Update(SyncConfig syncConfig, SyncResult syncResult, AccountBase account, QuickbooksSyncType syncType);
    }
}
