using System;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// Loads and writes projects.
    /// </summary>
    public interface IProjectService
    {
        /// <summary>
        /// The project, or null when it is unknown or deleted.
        /// </summary>
        ProjectLong Get(Guid id);

        ProjectLong Save(ProjectLong projectLong, bool notify, bool replicationMode);

        ProjectLong Update(ProjectLong projectLong);

        void Delete(Guid id);
    }
}
