using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the QuickBooks accounts.
    /// </summary>
    public interface IAccountService
    {
        IEnumerable<AccountBase> LoadAll();
    }
}
