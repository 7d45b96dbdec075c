using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A discount an invoice may carry; one is the default.
    /// </summary>
    [Serializable]
    public class InvoiceDiscount : ObjectBase
    {
        public string Name { get; set; }

        public InvoiceDiscountType Type { get; set; }

        public decimal Value { get; set; }

        public bool IsDefault { get; set; }
    }
}
