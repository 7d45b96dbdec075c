using System;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Sync header of an invoice or estimate: its number and type.
    /// </summary>
    public class InvoiceSyncHeader : SyncHeader<Guid>
    {
        public string InvoiceNumber { get; set; }

        public InvoiceType InvoiceType { get; set; }
    }
}
