using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A link from an invoice to its customer, kept by the invoice service whenever the invoice is
    /// written.
    /// </summary>
    [Serializable]
    public abstract class InvoiceLink : ObjectBase
    {
        public Guid InvoiceId { get; set; }
    }
}
