using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Loads the sync headers of a user's contacts and companies as customer headers.
    /// </summary>
    public interface IInfoFloCustomerSyncHeaderService
    {
        IDictionary<Guid, InfoFloCustomerSyncHeader> LoadAll(Guid userId, DateTime lastSyncedDateTime, ISet<Guid> categoryIds = null);
    }
}
