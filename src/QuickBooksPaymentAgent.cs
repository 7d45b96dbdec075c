using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A payment of a Desktop agent invoice.
    /// </summary>
    public class QuickBooksPaymentAgent
    {
        public string Id { get; set; }

        public string PaymentMethodName { get; set; }

        public string CustomerId { get; set; }

        public string InvoiceId { get; set; }

        public decimal Amount { get; set; }

        public DateTime Date { get; set; }
    }
}
