using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Stores the job header pairs.
    /// </summary>
    public interface IQuickBooksJobHeaderPairDao : IObjectDao<QuickBooksJobHeaderPair>
    {
    }
}
