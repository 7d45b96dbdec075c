using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads and writes invoice products.
    /// </summary>
    public interface IInvoiceProductService
    {
        /// <summary>
        /// The product, or null when it is unknown or deleted.
        /// </summary>
        InvoiceProduct Get(Guid id);

        InvoiceProduct Save(InvoiceProduct invoiceProduct);

        InvoiceProduct Update(InvoiceProduct invoiceProduct);

        void Delete(Guid id);
    }
}
