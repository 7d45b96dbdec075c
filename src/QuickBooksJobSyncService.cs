/*
 * Plugs the QuickBooks job converter and the project, job and sync-header services into the
 * generic sync service for projects keyed by string. It also supplies display names and the entity
 * and external-system labels.
 */
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksJobSyncService : SyncService<string, ProjectLong, QuickBooksJob>, IQuickBooksJobSyncService
    {
        public QuickBooksJobSyncService(IQuickBooksJobConverter quickBooksJobConverter,
            IQuickBooksSyncInfoFloProjectService quickBooksSyncInfoFloProjectService,
            IQuickBooksSyncJobService quickBooksSyncJobService,
            IQuickBooksProjectSyncHeaderService quickBooksProjectSyncHeaderService) : base(quickBooksJobConverter, 
                quickBooksSyncInfoFloProjectService, quickBooksSyncJobService, quickBooksProjectSyncHeaderService)
        {
            //do nothing
        }

        /// <summary>
        /// A missing project or name yields an empty string rather than null.
        /// </summary>
        protected override string GetDisplayName(ProjectLong infoFloEntity)
        {
            return infoFloEntity?.Project?.Name ?? "";
        }

        /// <summary>
        /// The external display name is the job's customer full name, not its job name, and is
        /// empty when absent.
        /// </summary>
        protected override string GetDisplayName(QuickBooksJob externalEntity)
        {
            return externalEntity?.Entity?.CustomerFullName ?? "";
        }

        protected override string EntityType => "Project";

        protected override string ExternalName => "QuickBooks";
    }
}
