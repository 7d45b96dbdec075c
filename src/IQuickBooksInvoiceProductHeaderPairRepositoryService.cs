namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored links of server invoice products with QuickBooks items, of one edition.
    /// </summary>
    public interface IQuickBooksInvoiceProductHeaderPairRepositoryService : ISyncHeaderIdPairRepositoryService<QuickBooksInvoiceProductHeaderPair>
    {
    }
}
