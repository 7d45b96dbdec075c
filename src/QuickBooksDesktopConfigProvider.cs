namespace PELDEBEX.ServerCluster.Sync.QuickBooks;

using System;
using ServerCluster.Sync;
using PELDEBEX.ServerCluster.Module;

/// <summary>
/// Represents a class responsible for providing configuration settings for QuickBooks desktop.
/// </summary>
/// <remarks>
/// This class inherits from the base class ConfigProvider.
/// </remarks>
public class QuickBooksDesktopConfigProvider : ConfigProvider
{
    /// <summary>
    /// Constructs a new instance of the QuickBooksDesktopConfigProvider class.
    /// </summary>
    /// <param name="configFile">The name or path of the configuration file.</param>
    public QuickBooksDesktopConfigProvider(string configFile)
        : base(configFile)
    {
    }

    /// <summary>
    /// Builds the configuration for QuickBooks Desktop account.
    /// </summary>
    /// <param name="account">The QuickBooks Desktop account details.</param>
    /// <param name="baseSyncConfig">The base sync configuration.</param>
    /// <returns>The built QuickBooks Desktop configuration.</returns>
    protected override SyncConfig BuildConfig(AccountBase account, SyncConfig baseSyncConfig)
    {
        // The cast throws InvalidCastException if this provider is handed any account type other
        // than QuickBooksDesktopAccount.
        QuickBooksDesktopAccount quickBooksDesktopAccount = (QuickBooksDesktopAccount)account;

        // Sync direction flags and mode are copied from the base config; identity and auth details
        // come from the desktop account, while UserId is taken from the account owner.
        QuickBooksDesktopConfig quickBooksDesktopConfig = new QuickBooksDesktopConfig
        {
            UserId = account.OwnerId,
            SyncMode = baseSyncConfig.SyncMode,
            IsEnabled = baseSyncConfig.IsEnabled,
            IsSyncAddFromInfoFlo = baseSyncConfig.IsSyncAddFromInfoFlo,
            IsSyncUpdateFromInfoFlo = baseSyncConfig.IsSyncUpdateFromInfoFlo,
            IsSyncDeleteFromInfoFlo = baseSyncConfig.IsSyncDeleteFromInfoFlo,
            IsSyncAddFromExternal = baseSyncConfig.IsSyncAddFromExternal,
            IsSyncUpdateFromExternal = baseSyncConfig.IsSyncUpdateFromExternal,
            IsSyncDeleteFromExternal = baseSyncConfig.IsSyncDeleteFromExternal,
            AccountId = quickBooksDesktopAccount.Id,
            AccountName = quickBooksDesktopAccount.Name,
            QuickBooksDesktopDetails = quickBooksDesktopAccount.AuthDetails,
            CategoryIds = baseSyncConfig.CategoryIds ?? new System.Collections.Generic.List<Guid>(),
            DefaultCategoryId = baseSyncConfig.DefaultCategoryId
        };

        return quickBooksDesktopConfig;
    }
}
