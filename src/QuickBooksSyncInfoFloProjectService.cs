/*
 * Wraps the project service for the QuickBooks sync, passing saves, updates and deletes straight
 * through. Get normalises a loaded project by supplying an empty extension, and the project name
 * serves as its distinguishing value.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Client;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncInfoFloProjectService : IQuickBooksSyncInfoFloProjectService
    {
        private readonly IProjectService infoFloProjectService;


        public QuickBooksSyncInfoFloProjectService(IProjectService infoFloProjectService)
        {
            this.infoFloProjectService = infoFloProjectService;
        }


        /// <summary>
        /// Needs no configuration, so the sync config is ignored.
        /// </summary>
        public void Initialize(SyncConfig syncConfig)
        {
        }


        public ProjectLong Get(Guid infoFloProjectId)
        {
            var projectLong = infoFloProjectService.Get(infoFloProjectId);
            // A wrapper without a project counts as not found and returns null.
            if (projectLong.Project == null) return null;

            // Guarantees callers a non-null Extension on every project returned.
            if (projectLong.Extension == null) projectLong.Extension = new Extension.ProjectExtension();

            return projectLong;
        }


        public ProjectLong Save(ProjectLong projectLong)
        {
            return infoFloProjectService.Save(projectLong, true, false);
        }


        public ProjectLong Update(ProjectLong projectLong)
        {
            return infoFloProjectService.Update(projectLong);
        }


        public void Delete(Guid infoFloProjectId)
        {
            infoFloProjectService.Delete(infoFloProjectId);
        }


        public IList<string> GetDistinction(ProjectLong entity)
        {
            // Returns an empty list when the entity or its project is null, and otherwise a list
            // holding only the project name.
            if (entity?.Project == null) return new List<string>();

            return new List<string> { entity.Project.Name };
        }
    }
}
