using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Links an invoice to its company.
    /// </summary>
    [Serializable]
    public class InvoiceToCompany : InvoiceLink
    {
        public Guid CompanyId { get; set; }
    }
}
