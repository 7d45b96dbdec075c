using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads and writes invoices and estimates.
    /// </summary>
    public interface IInvoiceBaseService
    {
        /// <summary>
        /// The invoice or estimate, or null when it is unknown or deleted.
        /// </summary>
        InvoiceBase Get(Guid id);

        InvoiceBase Save(InvoiceBase invoiceBase);

        InvoiceBase Update(InvoiceBase invoiceBase);

        void Delete(Guid id);
    }
}
