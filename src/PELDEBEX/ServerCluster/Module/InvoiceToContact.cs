using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Links an invoice to its contact.
    /// </summary>
    [Serializable]
    public class InvoiceToContact : InvoiceLink
    {
        public Guid ContactId { get; set; }
    }
}
