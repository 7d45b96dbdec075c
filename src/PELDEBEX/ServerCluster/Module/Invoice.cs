using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// An invoice of the CRM.
    /// </summary>
    [Serializable]
    public class Invoice : InvoiceBase
    {
        public override InvoiceType Type => InvoiceType.Invoice;
    }
}
