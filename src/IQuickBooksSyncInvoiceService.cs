namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The QuickBooks invoices and estimates as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksSyncInvoiceService : ISyncEntityService<string, QuickBooksInvoice>
    {
    }
}
