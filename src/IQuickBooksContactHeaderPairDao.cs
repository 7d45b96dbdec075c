using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Stores the contact header pairs.
    /// </summary>
    public interface IQuickBooksContactHeaderPairDao : IObjectDao<QuickBooksContactHeaderPair>
    {
    }
}
