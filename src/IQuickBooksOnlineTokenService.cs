using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored QuickBooks Online tokens, one row per account.
    /// </summary>
    public interface IQuickBooksOnlineTokenService
    {
        /// <summary>
        /// The token row of the account, or null when it has none.
        /// </summary>
        QuickBooksOnlineToken Get(Guid accountId);

        QuickBooksOnlineToken Update(QuickBooksOnlineToken quickBooksOnlineToken);
    }
}
