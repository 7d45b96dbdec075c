using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The sync header of a QuickBooks item: name, price and type.
    /// </summary>
    public class QuickBooksInvoiceProductSyncHeader : SyncHeader<string>
    {
        public string Name { get; set; }

        public decimal UnitPrice { get; set; }

        public ItemTypeEnum Type { get; set; }
    }
}
