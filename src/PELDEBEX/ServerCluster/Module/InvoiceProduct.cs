using System;
using PELDEBEX.ServerCluster.Entity;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A product or service invoices are written for.
    /// </summary>
    [Serializable]
    public class InvoiceProduct : EntityBase
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public decimal UnitPrice { get; set; }
    }
}
