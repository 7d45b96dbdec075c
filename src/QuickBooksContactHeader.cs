namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The sync header of a QuickBooks customer: its names and main e-mail.
    /// </summary>
    public class QuickBooksContactHeader : SyncHeader<string>
    {
        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        public string MainEmail { get; set; }
    }
}
