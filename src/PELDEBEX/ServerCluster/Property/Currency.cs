using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Property
{
    /// <summary>
    /// A currency the invoices may use; one is the default.
    /// </summary>
    [Serializable]
    public class Currency : ObjectBase
    {
        public string Code { get; set; }

        public bool IsDefault { get; set; }
    }
}
