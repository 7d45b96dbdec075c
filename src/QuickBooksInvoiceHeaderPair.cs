namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored link of a server invoice or estimate with a QuickBooks one.
    /// </summary>
    public class QuickBooksInvoiceHeaderPair : QuickBooksEntityHeaderPair
    {
    }
}
