/*
 * Loads every stored QuickBooks account as one list: the Online accounts first, each given its
 * token, then the Desktop accounts appended after them.
 */
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored QuickBooks accounts; an Online account comes with its stored token.
    /// </summary>
    public class AccountService : IAccountService
    {
        private readonly IObjectDao<QuickBooksOnlineAccount> _onlineAccountDao;
        private readonly IObjectDao<QuickBooksDesktopAccount> _desktopAccountDao;
        private readonly IObjectDao<QuickBooksOnlineToken> _tokenDao;

        public AccountService(IObjectDao<QuickBooksOnlineAccount> onlineAccountDao, IObjectDao<QuickBooksDesktopAccount> desktopAccountDao, IObjectDao<QuickBooksOnlineToken> tokenDao)
        {
            _onlineAccountDao = onlineAccountDao;
            _desktopAccountDao = desktopAccountDao;
            _tokenDao = tokenDao;
        }

        public IEnumerable<AccountBase> LoadAll()
        {
            List<QuickBooksOnlineAccount> onlineAccounts = _onlineAccountDao.GetQuery().ToList();
            foreach (QuickBooksOnlineAccount account in onlineAccounts)
            {
                // The token is matched by sharing the account's id. With no such token, Token is
                // set to null, and SingleOrDefault throws if more than one token has that id. A
                // fresh token query runs for each Online account.
                account.Token = _tokenDao.GetQuery().SingleOrDefault(t => t.Id == account.Id);
            }
            return onlineAccounts.Cast<AccountBase>().Concat(_desktopAccountDao.GetQuery()).ToList();
        }
    }
}
