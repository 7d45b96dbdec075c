/*
 * Loads QuickBooks Desktop job headers for sync by delegating to the injected job entity service
 * and indexing the results by Id. Initialize does nothing, and GetDistinctions returns an empty
 * list, so no header ever reports distinctions.
 */
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public partial class QuickBooksDesktokSyncJobHeaderService : IQuickBooksSyncJobHeaderService
    {
        private readonly IQuickBooksDesktopJobEntityService quickBooksJobEntityService;

        public QuickBooksDesktokSyncJobHeaderService(IQuickBooksDesktopJobEntityService quickBooksJobEntityService)
        {
            this.quickBooksJobEntityService = quickBooksJobEntityService;
        }

        public void Initialize(SyncConfig syncConfig)
        {
        }

        public IDictionary<string, QuickBooksJobtHeader> LoadAllHeaders(System.DateTime lastSyncedDateTime)
        {
            // Blocks synchronously on the asynchronous load; ToDictionary throws if two headers
            // share the same Id.
            return quickBooksJobEntityService.LoadAll(lastSyncedDateTime).GetAwaiter().GetResult().ToDictionary(x=>x.Id);
        }

        public IList<string> GetDistinctions(QuickBooksJobtHeader quickBooksSyncHeader)
        {
            return new List<string>();
        }
    }
}
