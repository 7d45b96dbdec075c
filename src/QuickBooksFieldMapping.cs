namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// One mapping of a <see cref="QuickBooksCustomerMapping"/>, in both directions: the values
    /// template of one side is filled, then split by the data format into the properties of the other.
    /// </summary>
    public class QuickBooksFieldMapping
    {
        public string InfoFloValues { get; set; }

        public string InfoFloProperties { get; set; }

        public string InfoFloDataFormat { get; set; }

        public string QuickBooksValues { get; set; }

        public string QuickBooksProperties { get; set; }

        public string QuickBooksDataFormat { get; set; }
    }
}
