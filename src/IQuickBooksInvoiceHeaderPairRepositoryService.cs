namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored links of server invoices with QuickBooks invoices, of one edition.
    /// </summary>
    public interface IQuickBooksInvoiceHeaderPairRepositoryService : ISyncHeaderIdPairRepositoryService<QuickBooksInvoiceHeaderPair>
    {
    }
}
