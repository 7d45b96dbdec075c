namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored link of a server invoice product with a QuickBooks item.
    /// </summary>
    public class QuickBooksInvoiceProductHeaderPair : QuickBooksEntityHeaderPair
    {
    }
}
