using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A QuickBooks item sold on invoices.
    /// </summary>
    public class QuickBooksInvoiceProduct : BaseQuickBooksEntity<Item>
    {
    }
}
