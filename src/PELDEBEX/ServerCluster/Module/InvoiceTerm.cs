using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A payment term: the days until an invoice is due. One is the default.
    /// </summary>
    [Serializable]
    public class InvoiceTerm : ObjectBase
    {
        public string Name { get; set; }

        public int DueDay { get; set; }

        public bool IsDefault { get; set; }
    }
}
