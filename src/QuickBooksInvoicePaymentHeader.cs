namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The sync header of a QuickBooks payment, with the invoice it pays.
    /// </summary>
    public class QuickBooksInvoicePaymentHeader : SyncHeader<string>
    {
        public string InvoiceId { get; set; }
    }
}
