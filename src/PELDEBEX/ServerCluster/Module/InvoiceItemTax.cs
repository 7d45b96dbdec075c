using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A tax charged on an invoice line.
    /// </summary>
    [Serializable]
    public class InvoiceItemTax
    {
        public Tax Tax { get; set; }
    }
}
