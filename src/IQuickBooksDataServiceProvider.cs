/*
 * Supplies the Intuit SDK data service and service context for a given QuickBooks Online config,
 * both asynchronously.
 */
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.DataService;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	public interface IQuickBooksDataServiceProvider
	{
		Task<IDataService> GetDataService(QuickBooksOnlineConfig config);

		Task<ServiceContext> GetServiceContext(QuickBooksOnlineConfig config);
	}
}
