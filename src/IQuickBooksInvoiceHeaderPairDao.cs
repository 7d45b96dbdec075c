using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Stores the invoice header pairs.
    /// </summary>
    public interface IQuickBooksInvoiceHeaderPairDao : IObjectDao<QuickBooksInvoiceHeaderPair>
    {
    }
}
