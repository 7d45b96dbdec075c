namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// One line of a Desktop agent invoice: an item or a discount.
    /// </summary>
    public class QuickBooksLineAgent
    {
        public string Id { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public string TaxCodeName { get; set; }

        public string TaxCodeId { get; set; }

        public LineType LineType { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }
    }
}
