using System;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Sync header of an invoice product: its name and unit price.
    /// </summary>
    public class InvoiceProductSyncHeader : SyncHeader<Guid>
    {
        public string Name { get; set; }

        public decimal UnitPrice { get; set; }
    }
}
