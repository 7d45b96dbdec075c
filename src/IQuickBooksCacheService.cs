/*
 * Declares an asynchronous authorization step taking a QuickBooks Online config and a cache-all
 * operation that returns a bool.
 */
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	public interface IQuickBooksCacheService
	{
		Task Authorize(QuickBooksOnlineConfig config);

		bool CacheAll();
	}
}
