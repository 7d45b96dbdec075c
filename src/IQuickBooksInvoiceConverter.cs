using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Converts between server invoices and QuickBooks invoices.
    /// </summary>
    public interface IQuickBooksInvoiceConverter : ISyncEntityConvertService<string, InvoiceBase, QuickBooksInvoice>
    {
    }
}
