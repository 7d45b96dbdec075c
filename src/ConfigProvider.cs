/*
 * Keeps the last sync result per account and sync type in a JSON file, and uses it to set the
 * start times of a SyncConfig. GetConfig and Update both load the file into a static dictionary on
 * first use. Update replaces one entry and rewrites the whole file. GetConfig carries over the
 * stored external time only for QuickBooks Online accounts and resets the other start times to
 * Constants.MinSyncDate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Extensions.Logging;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;
using PELDEBEX.Utils.Json;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class ConfigProvider : IConfigProvider
    {
        private static readonly ILogger _logger = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Static, so every instance and subclass shares one map keyed by account Id, then by sync
        /// type. It stays null until first use and is loaded from the file of whichever instance
        /// touches it first.
        /// </summary>
        protected static IDictionary<Guid, IDictionary<QuickbooksSyncType, SyncResult>> m_syncResultDictionary;
        private readonly string _configFile;

        public ConfigProvider(string configFile)
        {
            _configFile = configFile;
        }


        public SyncConfig GetConfig(AccountBase account, QuickbooksSyncType syncType, SyncConfig baseSyncConfig)
        {
            if (m_syncResultDictionary == null)
            {
                m_syncResultDictionary = LoadSyncResultDictionary();
            }

            var syncConfig = BuildConfig(account, baseSyncConfig);
            SyncResult lastSyncResult = null;
            // A missing account or sync type leaves lastSyncResult null, and the next block
            // replaces it with a result whose two times are MinSyncDate.
            if (m_syncResultDictionary.TryGetValue(account.Id, out var syncResultDictionary))
            {
                syncResultDictionary.TryGetValue(syncType, out lastSyncResult);
            }

            if (lastSyncResult == null)
            {
                lastSyncResult = new SyncResult
                {
                    LastSyncedInfoFloDateTime = Constants.MinSyncDate,
                    LastSyncedExternalDateTime = Constants.MinSyncDate
                };
            }

            // The InfoFlo start time is reset on every call, whatever was stored; only the
            // external time can carry over.
            syncConfig.LastSyncedInfoFloDateTime = Constants.MinSyncDate;

            // Example: a QuickBooksOnline account with a stored external time keeps that time; any
            // other account type, or an account with no stored entry, gets MinSyncDate.
            syncConfig.LastSyncedExternalDateTime = account.Type == AccountType.QuickBooksOnline
                ? lastSyncResult.LastSyncedExternalDateTime
                : Constants.MinSyncDate;

            // override the sync time
            return syncConfig;
        }


        public void Update(SyncConfig syncConfig, SyncResult syncResult, AccountBase account,
            QuickbooksSyncType syncType)
        {
            if (m_syncResultDictionary == null)
            {
                m_syncResultDictionary = LoadSyncResultDictionary();
            }

            // On a miss TryGetValue leaves syncResultDictionary null, so a new inner map is
            // created and registered under the account Id before the entry is written.
            m_syncResultDictionary.TryGetValue(account.Id, out var syncResultDictionary);
            if (syncResultDictionary == null)
            {
                syncResultDictionary = new Dictionary<QuickbooksSyncType, SyncResult>();
                m_syncResultDictionary[account.Id] = syncResultDictionary;
            }

            // Only Result comes from syncResult; both times are taken from syncConfig. Any
            // existing entry for this sync type is overwritten.
            syncResultDictionary[syncType] = new SyncResult
            {
                Result = syncResult.Result,
                LastSyncedExternalDateTime = syncConfig.LastSyncedExternalDateTime,
                LastSyncedInfoFloDateTime = syncConfig.LastSyncedInfoFloDateTime
            };

            SaveSyncResultDictionary();
        }

        private void SaveSyncResultDictionary()
        {
            if (m_syncResultDictionary == null)
            {
                return;
            }

            // The folder is ensured first, then the entire shared map is serialised over the file.
            Disk.SafeCreateDirectory(Path.GetDirectoryName(_configFile));
            m_syncResultDictionary.ToJsonFile(_configFile);
        }


        private IDictionary<Guid, IDictionary<QuickbooksSyncType, SyncResult>> LoadSyncResultDictionary()
        {
            IDictionary<Guid, IDictionary<QuickbooksSyncType, SyncResult>> syncDictionary;

            // A missing file, a file that deserialises to null and any exception while reading all
            // yield an empty map; the exception is logged, not rethrown.
            if (File.Exists(_configFile))
            {
                try
                {
                    syncDictionary = _configFile.FromJsonFile<IDictionary<Guid, IDictionary<QuickbooksSyncType, SyncResult>>>();

                    if (syncDictionary == null)
                    {
                        syncDictionary = new Dictionary<Guid, IDictionary<QuickbooksSyncType, SyncResult>>();
                    }
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, Resources.YouDontHavePermissionToCreateFolder);
                    syncDictionary = new Dictionary<Guid, IDictionary<QuickbooksSyncType, SyncResult>>();
                }
            }
            else
            {
                syncDictionary = new Dictionary<Guid, IDictionary<QuickbooksSyncType, SyncResult>>();
            }

            return syncDictionary;
        }

        /// <summary>
        /// Hook for subclasses; the default returns the caller's object itself, so GetConfig
        /// changes baseSyncConfig in place.
        /// </summary>
        protected virtual SyncConfig BuildConfig(AccountBase account, SyncConfig baseSyncConfig)
        {
            return baseSyncConfig;
        }
    }
}
