/*
 * Provides object storage for cached QuickBooks estimates and adds no members of its own.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks {
    using Intuit.Ipp.Data;
    using PELDEBEX.ServerCluster.Object;

    public class QuickBooksCachedEstimateDao : ObjectDao<QuickBooksCachedEstimate>, IQuickbooksCachedEntityDao<QuickBooksCachedEstimate, Estimate> {
    }
}
