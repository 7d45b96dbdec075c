using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A status an invoice may have; one is the default.
    /// </summary>
    [Serializable]
    public class InvoiceStatus : ObjectBase
    {
        public bool IsDefault { get; set; }
    }
}
