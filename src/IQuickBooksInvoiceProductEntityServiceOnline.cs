using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The items of a QuickBooks Online company.
    /// </summary>
    public interface IQuickBooksInvoiceProductEntityServiceOnline : IQuickBooksInvoiceProductEntityService
    {
        Task Authorize(QuickBooksOnlineConfig config);
    }
}
