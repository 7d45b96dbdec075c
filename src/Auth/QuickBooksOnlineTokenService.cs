/*
 * Looks up stored QuickBooks Online tokens through the DAO passed to the base service, matching
 * each token's own Id against the account id.
 */
using System;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks.Auth
{
    /// <summary>
    /// Keeps the QuickBooks Online tokens in the server's store.
    /// </summary>
    public class QuickBooksOnlineTokenService : ObjectService<QuickBooksOnlineToken>, IQuickBooksOnlineTokenService
    {
        public QuickBooksOnlineTokenService(IObjectDao<QuickBooksOnlineToken> quickBooksOnlineTokenDao) : base(quickBooksOnlineTokenDao)
        {
        }

        public QuickBooksOnlineToken Get(Guid accountId)
        {
            // SingleOrDefault gives null when no row has this id and throws when more than one
            // does, so each account holds at most one row.
            return m_objectDao.GetQuery().SingleOrDefault(token => token.Id == accountId);
        }
    }
}
