using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A way of paying, by name.
    /// </summary>
    [Serializable]
    public class InvoicePaymentMethod : ObjectBase
    {
        public string Name { get; set; }
    }
}
