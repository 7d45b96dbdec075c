using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the sync headers of a user's companies.
    /// </summary>
    public interface ICompanySyncHeaderService
    {
        IDictionary<Guid, CompanySyncHeader> LoadAll(Guid userId, DateTime since);
    }
}
