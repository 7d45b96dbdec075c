/*
 * Exposes the asynchronous job entity service through a synchronous interface. Each call blocks on
 * the matching asynchronous call and returns its result, so non-async sync code can fetch, create,
 * update and delete QuickBooks Desktop jobs.
 */
using System.Collections.Generic;

using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopSyncJobService : IQuickBooksSyncJobService
    {
        /// <summary>
        /// Readonly Fields
        /// </summary>
        private readonly IQuickBooksDesktopJobEntityService _quickBooksDesktopJobEntityService;

        /// <summary>
        /// Constructors
        /// </summary>
        public QuickBooksDesktopSyncJobService(IQuickBooksDesktopJobEntityService quickBooksDesktopJobEntityService)
        {
            // Readonly Fields assignment
            this._quickBooksDesktopJobEntityService = quickBooksDesktopJobEntityService;
        }

        /// <summary>
        /// Public Methods
        /// </summary>
        public void Initialize(SyncConfig syncConfig)
        {
            // The as-cast passes null for any config that is not a QuickBooksDesktopConfig.
            this._quickBooksDesktopJobEntityService.Initialize(syncConfig as QuickBooksDesktopConfig);
        }

        public QuickBooksJob Get(string quickBooksJobId)
        {
            // GetResult blocks this thread until the request finishes. It rethrows a failure as
            // its original exception rather than as an AggregateException.
            return this._quickBooksDesktopJobEntityService.Get(quickBooksJobId).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public QuickBooksJob Save(QuickBooksJob quickBooksJob)
        {
            return this._quickBooksDesktopJobEntityService.Save(quickBooksJob).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public QuickBooksJob Update(QuickBooksJob quickBooksJob)
        {
            return this._quickBooksDesktopJobEntityService.Update(quickBooksJob).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void Delete(string quickBooksJobId)
        {
            this._quickBooksDesktopJobEntityService.Delete(quickBooksJobId).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public IList<string> GetDistinction(QuickBooksJob entity)
        {
            // Returns the job name as the single value that tells jobs apart, or an empty list
            // when the job has no entity.
            if (entity.Entity == null)
            {
                return new List<string>();
            }
            return new List<string> { entity.Entity.JobName };
        }
    }
}
