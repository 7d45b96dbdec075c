using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A payment made on an invoice.
    /// </summary>
    [Serializable]
    public class InvoicePayment
    {
        public decimal Amount { get; set; }

        public DateTime Date { get; set; }

        public string Description { get; set; }

        public InvoicePaymentMethod PaymentMethod { get; set; }
    }
}
