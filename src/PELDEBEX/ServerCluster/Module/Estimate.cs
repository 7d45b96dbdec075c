using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// An estimate of the CRM.
    /// </summary>
    [Serializable]
    public class Estimate : InvoiceBase
    {
        public override InvoiceType Type => InvoiceType.Estimate;
    }
}
