using System;
using System.Collections.Generic;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A QuickBooks invoice or estimate with the payments made on it.
    /// </summary>
    public class QuickBooksInvoice
    {
        public string Id { get; set; }

        public DateTime Timestamp { get; set; }

        public InvoiceType InvoiceType { get; set; }

        public Invoice Invoice { get; set; }

        public Estimate Estimate { get; set; }

        /// <summary>
        /// The invoice or the estimate, as InvoiceType says.
        /// </summary>
        public SalesTransaction Entity => InvoiceType == InvoiceType.Invoice ? Invoice : Estimate;

        public IList<Payment> Payments { get; set; } = new List<Payment>();

        /// <summary>
        /// Payments to delete in QuickBooks.
        /// </summary>
        public IList<Payment> RemovedPayments { get; set; } = new List<Payment>();
    }
}
