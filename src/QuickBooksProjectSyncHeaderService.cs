/*
 * Specializes the shared sync header service for QuickBooks jobs and InfoFlo projects. It passes
 * the project header, job header and id-pair services to the base class.
 */
using PELDEBEX.ServerCluster.Model;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksProjectSyncHeaderService : SyncHeaderService<string, ProjectSyncHeader, QuickBooksJobtHeader>, IQuickBooksProjectSyncHeaderService
    {
        
        public QuickBooksProjectSyncHeaderService(
           IQuickBooksSyncInfoFloProjectHeaderService quickBooksSyncInfoFloProjectHeaderService,
           IQuickBooksSyncJobHeaderService quickBooksSyncJobHeaderService,
           ISyncHeaderIdPairService<string> quickBooksJobSyncIdPairService)
           : base(
                quickBooksSyncInfoFloProjectHeaderService,
                quickBooksSyncJobHeaderService,
                quickBooksJobSyncIdPairService
                   ) 
        {
        }


        #region Override Methods

        public override void Initialize(SyncConfig syncConfig)
        {
            // Locks on this instance, so concurrent Initialize calls on the same object run one
            // after the other; calls on different instances are not serialized.
            using (TimedLock.Lock(this))
            {
                base.Initialize(syncConfig);               
            }
        }

        #endregion
    }
}
