/*
 * Holds the settings of one sync run: the conflict mode, the add, update and delete flags for each
 * direction copied from an account config, optional categories, and the two points from which
 * changed headers are loaded.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// The settings of one sync run: the account's flags, its categories and the last synced times.
    /// </summary>
    public class SyncConfig : AccountSyncConfig
    {
        public SyncConfig()
        {
        }

        public SyncConfig(SyncMode syncMode, AccountSyncConfig accountSyncConfig, AccountSyncCategories accountSyncCategories = null)
        {
            SyncMode = syncMode;
            IsEnabled = accountSyncConfig.IsEnabled;
            IsSyncAddFromInfoFlo = accountSyncConfig.IsSyncAddFromInfoFlo;
            IsSyncUpdateFromInfoFlo = accountSyncConfig.IsSyncUpdateFromInfoFlo;
            IsSyncDeleteFromInfoFlo = accountSyncConfig.IsSyncDeleteFromInfoFlo;
            IsSyncAddFromExternal = accountSyncConfig.IsSyncAddFromExternal;
            IsSyncUpdateFromExternal = accountSyncConfig.IsSyncUpdateFromExternal;
            IsSyncDeleteFromExternal = accountSyncConfig.IsSyncDeleteFromExternal;
            CategoryIds = accountSyncCategories?.CategoryIds;
            // With no categories passed, CategoryIds stays null and DefaultCategoryId falls back
            // to Guid.Empty.
            DefaultCategoryId = accountSyncCategories?.DefaultCategoryId ?? Guid.Empty;
        }

        public SyncMode SyncMode { get; set; }

        public IList<Guid> CategoryIds { get; set; }

        public Guid DefaultCategoryId { get; set; }

        /// <summary>
        /// Lower bound for the InfoFlo header load; a value at or before MinSyncDate makes
        /// SyncHeaderService treat linked records missing from that load as deleted.
        /// </summary>
        public DateTime LastSyncedInfoFloDateTime { get; set; }

        public DateTime LastSyncedExternalDateTime { get; set; }
    }
}
