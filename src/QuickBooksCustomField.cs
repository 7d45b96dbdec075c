namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// One custom field of a QuickBooks customer.
    /// </summary>
    public class QuickBooksCustomField
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }
    }
}
