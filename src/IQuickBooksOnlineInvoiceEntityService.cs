using System.Threading.Tasks;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The invoices and estimates of a QuickBooks Online company.
    /// </summary>
    public interface IQuickBooksOnlineInvoiceEntityService : IQuickBooksInvoiceEntityService
    {
        Task Authorize(QuickBooksOnlineConfig config);

        TaxCode FindOrAdd(TaxCode taxCode);
    }
}
