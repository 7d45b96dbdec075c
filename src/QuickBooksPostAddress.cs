namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A QuickBooks address as the AutoMapper maps pair it with the two address records.
    /// </summary>
    public class QuickBooksPostAddress
    {
        public string Id { get; set; }

        public string AddressName { get; set; }

        public string Address { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }
    }
}
