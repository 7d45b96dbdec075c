namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The sync header of a QuickBooks invoice or estimate.
    /// </summary>
    public class QuickBooksInvoiceHeader : SyncHeader<string>
    {
        public string InvoiceNumber { get; set; }

        public InvoiceType InvoiceType { get; set; }
    }
}
