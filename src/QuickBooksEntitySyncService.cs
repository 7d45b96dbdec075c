/*
 * Runs a single entity sync stage described by a QuickBooksSyncParam. It resolves the stage's
 * config, calls the param's sync service and copies the returned timestamps into the config. It
 * then hands both the config and the result to the config provider to store. Any exception is
 * logged and turned into a Failed progress report instead of propagating.
 */
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;
using System;
using System.Reflection;
using System.Threading;

using Microsoft.Extensions.Logging;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksEntitySyncService : IQuickBooksEntitySyncService
    {
        #region Private Variables

        private static readonly ILogger Log = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        #endregion

        /// <summary>
        /// The param's accessor first picks the account's own config for this stage; the provider
        /// then builds the full SyncConfig from the account, the sync type and that config.
        /// </summary>
        public SyncConfig GetSyncConfig(AccountBase account, IConfigProvider configProvider, QuickBooksSyncParam syncParam)
        {
            var accountSyncConfig = syncParam.AccountSyncConfigFunc(account);

            return
                configProvider.GetConfig(account, syncParam.QuickBooksSyncType,
                    accountSyncConfig);
        }

        public void Sync(AccountBase account, IConfigProvider configProvider, QuickBooksSyncParam syncParam,
            IProgress<AsyncRequestProgress> progress = null, CancellationToken token = default(CancellationToken))
        {
            try
            {
                Log.LogInformation($"The {syncParam.QuickBooksSyncType} sync has begun at {DateTime.Now}");

                var syncConfig = GetSyncConfig(account, configProvider, syncParam);

                var result = syncParam.SyncService.Sync(syncConfig, progress, token);

                // Copied before Update, so the stored config carries the timestamps of this run.
                syncConfig.LastSyncedInfoFloDateTime = result.LastSyncedInfoFloDateTime;
                syncConfig.LastSyncedExternalDateTime = result.LastSyncedExternalDateTime;

                configProvider.Update(syncConfig, result, account, syncParam.QuickBooksSyncType);

                Log.LogInformation($"The {syncParam.QuickBooksSyncType} sync has ended at {DateTime.Now}" +
                    $"with the result of {result.Result}");
            }
            catch (Exception e)
            {
                Log.LogError(e, $"QuickBooksEntitySyncService.Sync for {syncParam.QuickBooksSyncType} entered exception");
                // This also catches OperationCanceledException from the token, so a cancel inside
                // a stage ends as a Failed report and does not reach the caller.
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Failed,
                    100, 100, "Sync Error:" + e.Message));
            }
        }

    }
}
