using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Converts between server invoice products and QuickBooks items.
    /// </summary>
    public interface IQuickBooksInvoiceProductConverter : ISyncEntityConvertService<string, InvoiceProduct, QuickBooksInvoiceProduct>
    {
    }
}
