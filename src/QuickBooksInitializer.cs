/*
 * Resets QuickBooks sync storage by dropping each cached-entity table and its Head table in the
 * SYNC_QUICKBOOKS database, then deleting the post-installation SQL script and the saved
 * access-token file.
 */
using System.Collections.Generic;
using PELDEBEX.Utils.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksInitializer
    {
        public static void InitializeTable()
        {
            // Names come from nameof, so each table name equals its class name; renaming a class
            // changes which table gets dropped.
            IList<string> accountingCachedEntityTables = new List<string> { nameof(QuickBooksCachedContact), nameof(QuickBooksCachedInvoice), nameof(QuickBooksCachedEstimate), nameof(QuickBooksCachedInvoicePayment), nameof(QuickBooksCachedInvoiceProduct) };
            // The Access is disposed when this block ends, before the second list opens its own.
            using (Access access = Access.NewAccess("SYNC_QUICKBOOKS"))
            {
                foreach (string tableName in accountingCachedEntityTables)
                {
                    // IF EXISTS keeps an absent table from failing the command. The Head table
                    // name is the entity name with Head appended, e.g. QuickBooksCachedInvoice and
                    // QuickBooksCachedInvoiceHead.
                    access.ExecuteCommand("Drop Table IF EXISTS " + tableName);
                    access.ExecuteCommand("Drop Table IF EXISTS " + tableName + "Head");
                }
            }

            // This list only repeats names from the first one; dropping an already dropped table
            // is harmless because of IF EXISTS.
            IList<string> projectCachedEntityTables = new List<string> { nameof(QuickBooksCachedContact), nameof(QuickBooksCachedInvoice), nameof(QuickBooksCachedInvoicePayment) };
            using (Access access = Access.NewAccess("SYNC_QUICKBOOKS"))
            {
                foreach (string tableName in projectCachedEntityTables)
                {
                    access.ExecuteCommand("Drop Table IF EXISTS " + tableName);
                    access.ExecuteCommand("Drop Table IF EXISTS " + tableName + "Head");
                }
            }

            string qbO_ACCOUNTING_CREATETABLES_SQL = @"post_installation.sql";
            // The file deletions run only after both drop loops have finished.
            Disk.SafeDelete(qbO_ACCOUNTING_CREATETABLES_SQL);

            string qbO_SESSION_TOKENS = @"data/QuickBooksOnlineAccessTokens.xml";
            Disk.SafeDelete(qbO_SESSION_TOKENS);
        }
    }
}
