using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the sync headers of a user's contacts.
    /// </summary>
    public interface IContactSyncHeaderService
    {
        IDictionary<Guid, ContactSyncHeader> LoadAll(Guid userId, DateTime since, ISet<Guid> categoryIds);
    }
}
