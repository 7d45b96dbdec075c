/*
 * Supplies project sync headers to the QuickBooks sync, built from the project header service for
 * the configured user and filtered by project status. Initialize has to run first, because
 * LoadAllHeaders reads the user id from the stored QuickBooks config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Adds the project status to the base header so that LoadAllHeaders can filter on it after
    /// loading.
    /// </summary>
    public class ProjectExtSyncHeader : ProjectSyncHeader
    {
        public Module.ProjectStatus ProjectStatus { get; set; }
    }


    public class QuickBooksSyncInfoFloProjectHeaderService : IQuickBooksSyncInfoFloProjectHeaderService
    {
        private readonly IProjectSyncHeaderService infoFloProjectSyncHeaderService;
        /// <summary>
        /// Set by Initialize; stays null when the given config is not a QuickBooksSyncConfig.
        /// </summary>
        private QuickBooksSyncConfig syncConfig;


        public QuickBooksSyncInfoFloProjectHeaderService(IProjectSyncHeaderService infoFloProjectSyncHeaderService)
        {
            this.infoFloProjectSyncHeaderService = infoFloProjectSyncHeaderService;
        }


        public void Initialize(SyncConfig syncConfig)
        {
            this.syncConfig = syncConfig as QuickBooksSyncConfig;
        }


        public IDictionary<Guid, ProjectSyncHeader> LoadAllHeaders(DateTime lastSyncedDateTime)
        {
            // A project whose status name equals JobCanceled, compared invariantly, is dropped,
            // while one with no status is kept; the remaining entries are cast back to the base
            // header type.
            return infoFloProjectSyncHeaderService.LoadAll<ProjectExtSyncHeader>(
                syncConfig.UserId,
                lastSyncedDateTime,
                m => new ProjectExtSyncHeader
                {
                    Id = m.Id,
                    TicketId = m.TicketId,
                    IsRemoved = m.IsRemoved,
                    LastUpdate = m.ModifiedOn,
                    ProjectStatus = m.Status
                }).Where(m => m.Value.ProjectStatus == null ||
                              !m.Value.ProjectStatus.Name.EqualsInvariant(Client.ProjectStatus.JobCanceled)).ToDictionary(
                m => m.Key,
                m => (ProjectSyncHeader)m.Value);
        }

        public IDictionary<Guid, ProjectSyncHeader> LoadAllHeaders(IList<Guid> idList)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// No distinguishing values are produced for project headers, so the result is always an
        /// empty list.
        /// </summary>
        public IList<string> GetDistinctions(ProjectSyncHeader infoFloSyncHeader)
        {
            return new List<string>();
        }
    }
}
