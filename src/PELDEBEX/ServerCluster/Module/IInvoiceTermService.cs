using System.Collections.Generic;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads and writes the payment terms.
    /// </summary>
    public interface IInvoiceTermService : ILoadAllService<InvoiceTerm>
    {
        /// <summary>
        /// Writes each term over the stored one of the same name, or adds it; returns the written
        /// terms.
        /// </summary>
        IList<InvoiceTerm> Update(UpdateBag<InvoiceTerm> terms);
    }
}
