namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Tells a QuickBooks document apart by type and id; equal when both are equal.
    /// </summary>
    public record QuickBooksInvoiceIdentifier
    {
        public QuickBooksInvoiceIdentifier(InvoiceType invoiceType, string id)
        {
            InvoiceType = invoiceType;
            Id = id;
        }

        public InvoiceType InvoiceType { get; }

        public string Id { get; }
    }
}
