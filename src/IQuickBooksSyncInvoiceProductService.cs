namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The QuickBooks items as the sync reads and writes them.
    /// </summary>
    public interface IQuickBooksSyncInvoiceProductService : ISyncEntityService<string, QuickBooksInvoiceProduct>
    {
    }
}
