namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The headers of the QuickBooks invoices and estimates.
    /// </summary>
    public interface IQuickBooksSyncInvoiceHeaderService : ISyncEntityHeaderService<string, QuickBooksInvoiceHeader>
    {
    }
}
