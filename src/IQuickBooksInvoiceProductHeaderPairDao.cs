using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Stores the invoice product header pairs.
    /// </summary>
    public interface IQuickBooksInvoiceProductHeaderPairDao : IObjectDao<QuickBooksInvoiceProductHeaderPair>
    {
    }
}
