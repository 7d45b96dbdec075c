using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	/// <summary>
	/// Stores paired sync headers for products through the base ObjectDao.
	/// </summary>
	public class QuickBooksInvoiceProductHeaderPairDao : ObjectDao<QuickBooksInvoiceProductHeaderPair>, IQuickBooksInvoiceProductHeaderPairDao
    {
    }
}
