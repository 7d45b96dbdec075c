using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The customers of a QuickBooks Online company.
    /// </summary>
    public interface IQuickBooksOnlineContactEntityService : IQuickBooksContactEntityService
    {
        Task Authorize(QuickBooksOnlineConfig config);
    }
}
