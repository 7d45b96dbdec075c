/*
 * Serves single projects through an EntityStore keyed by the inner Project entity. It also builds
 * per-user change maps for the project sync headers. Each call goes through the one store built
 * from the injected DAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// The stored projects, and their sync headers.
    /// </summary>
    public class ProjectService : IProjectService, IProjectSyncHeaderService
    {
        private readonly EntityStore<ProjectLong> _projects;

        public ProjectService(IObjectDao<ProjectLong> projectDao)
        {
            // The selector tells the store which inner entity holds the audit and removal fields
            // of each ProjectLong.
            _projects = new EntityStore<ProjectLong>(projectDao, p => p.Project);
        }

        public ProjectLong Get(Guid id)
        {
            return _projects.Get(id);
        }

        public ProjectLong Save(ProjectLong projectLong, bool notify, bool replicationMode)
        {
            return _projects.Save(projectLong);
        }

        public ProjectLong Update(ProjectLong projectLong)
        {
            return _projects.Update(projectLong);
        }

        public void Delete(Guid id)
        {
            _projects.Delete(id);
        }

        /// <summary>
        /// One selector result per project of the user changed since the given time, deleted ones
        /// included.
        /// </summary>
        public IDictionary<Guid, T> LoadAll<T>(Guid userId, DateTime since, Func<Entity.Project, T> selector)
        {
            // The owner filter is applied after the time filter. The map is keyed by the project
            // id, and the selector receives only the inner Project. ToDictionary throws an
            // ArgumentException if two entries share an id.
            return _projects.ChangedSince(since)
                .Where(p => p.Project.OwnerId == userId)
                .ToDictionary(p => p.Id, p => selector(p.Project));
        }
    }
}
