using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads a user's changed projects, each turned into a header by the caller's selector.
    /// </summary>
    public interface IProjectSyncHeaderService
    {
        IDictionary<Guid, T> LoadAll<T>(Guid userId, DateTime since, Func<Entity.Project, T> selector);
    }
}
