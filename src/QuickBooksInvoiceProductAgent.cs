using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// An item as the Desktop agent sends and takes it.
    /// </summary>
    public class QuickBooksInvoiceProductAgent
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        public decimal UnitPrice { get; set; }
    }
}
