/*
 * Builds the parameter objects for the QuickBooks contact, invoice, invoice product and project
 * syncs, each pairing the given sync service with a sync type and a function that reads the
 * matching SyncConfig from an account. The function runs later, when the sync applies it to an
 * account, not when the parameter object is built. It reads from desktop and online accounts
 * alike, except for projects, which only desktop accounts support. Any other account type makes
 * the function throw ArgumentOutOfRangeException.
 */
using PELDEBEX.ServerCluster.Sync;

#pragma warning disable CS0162 // Unreachable code detected
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncParamProvider : IQuickBooksSyncParamProvider
    {
        /// <summary>
        /// The contact config is the only one built with categories as well as a mode and settings,
        /// taken from ContactSyncCategories on either account type.
        /// </summary>
        public QuickBooksSyncParam GetQuickBooksContactSyncParam(ISyncService syncService)
        {
            return new QuickBooksSyncParam
            {
                SyncService = syncService,
                QuickBooksSyncType = QuickbooksSyncType.Customer,
                AccountSyncConfigFunc = account =>
                {
                    // The desktop and online branches read the same three settings from their own
                    // Config types, which is why the type test comes before any property access.
                    if (account is Module.QuickBooksDesktopAccount qbdAccount)
                    {
                        var syncMode = qbdAccount.Config.SyncMode;
                        var accountSyncConfig = qbdAccount.Config.ContactSyncConfig;
                        var accountCategories = qbdAccount.Config.ContactSyncCategories;
                        return new SyncConfig(syncMode, accountSyncConfig, accountCategories);
                    }
                    else if (account is Module.QuickBooksOnlineAccount qboAccount)
                    {
                        var syncMode = qboAccount.Config.SyncMode;
                        var accountSyncConfig = qboAccount.Config.ContactSyncConfig;
                        var accountCategories = qboAccount.Config.ContactSyncCategories;
                        return new SyncConfig(syncMode, accountSyncConfig, accountCategories);
                    }
                    else
                    {
                        // Thrown when the function is applied, not by
                        // GetQuickBooksContactSyncParam, so it surfaces inside the sync that uses
                        // this parameter.
                        throw new System.ArgumentOutOfRangeException(nameof(account), "Not support account type.");
                    }
                }
            };
        }

        /// <summary>
        /// Builds a SyncConfig from the sync mode and InvoiceSyncConfig only, with no categories.
        /// </summary>
        public QuickBooksSyncParam GetQuickBooksInvoiceSyncParam(ISyncService syncService)
        {
            return new QuickBooksSyncParam
            {
                SyncService = syncService,
                QuickBooksSyncType = QuickbooksSyncType.Invoice,
                AccountSyncConfigFunc = account =>
                {
                    if (account is Module.QuickBooksDesktopAccount qbdAccount)
                    {
                        var syncMode = qbdAccount.Config.SyncMode;
                        var accountSyncConfig = qbdAccount.Config.InvoiceSyncConfig;
                        return new SyncConfig(syncMode, accountSyncConfig);
                    }
                    else if (account is Module.QuickBooksOnlineAccount qboAccount)
                    {
                        var syncMode = qboAccount.Config.SyncMode;
                        var accountSyncConfig = qboAccount.Config.InvoiceSyncConfig;
                        return new SyncConfig(syncMode, accountSyncConfig);
                    }
                    else
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(account), "Not support account type.");
                    }
                }
            };
        }

        /// <summary>
        /// Reads the same InvoiceSyncConfig as the invoice parameter, so both syncs follow one set
        /// of invoice settings and differ only in their QuickbooksSyncType.
        /// </summary>
        public QuickBooksSyncParam GetQuickBooksInvoiceProductSyncParam(ISyncService syncService)
        {
            return new QuickBooksSyncParam
            {
                SyncService = syncService,
                QuickBooksSyncType = QuickbooksSyncType.InvoiceProduct,
                AccountSyncConfigFunc = account =>
                {
                    if (account is Module.QuickBooksDesktopAccount qbdAccount)
                    {
                        var syncMode = qbdAccount.Config.SyncMode;
                        var accountSyncConfig = qbdAccount.Config.InvoiceSyncConfig;
                        return new SyncConfig(syncMode, accountSyncConfig);
                    }
                    else if (account is Module.QuickBooksOnlineAccount qboAccount)
                    {
                        var syncMode = qboAccount.Config.SyncMode;
                        var accountSyncConfig = qboAccount.Config.InvoiceSyncConfig;
                        return new SyncConfig(syncMode, accountSyncConfig);
                    }
                    else
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(account), "Not support account type.");
                    }
                }
            };
        }

        /// <summary>
        /// Only desktop accounts have a project config here, so for an online account this function
        /// throws.
        /// </summary>
        public QuickBooksSyncParam GetQuickBooksProjectSyncParam(ISyncService syncService)
        {
            return new QuickBooksSyncParam
            {
                SyncService = syncService,
                QuickBooksSyncType = QuickbooksSyncType.Project,
                AccountSyncConfigFunc = account =>
                {
                    // ProjectSyncConfig is read together with the desktop account's own sync mode.
                    if (account is Module.QuickBooksDesktopAccount qbdAccount)
                    {
                        var syncMode = qbdAccount.Config.SyncMode;
                        var accountSyncConfig = qbdAccount.Config.ProjectSyncConfig;
                        return new SyncConfig(syncMode, accountSyncConfig);
                    }
                    else
                    {
                        // Also reached for online accounts, which makes project sync unavailable
                        // for them.
                        throw new System.ArgumentOutOfRangeException(nameof(account), "Not support account type.");
                    }
                }
            };
        }
    }
}
