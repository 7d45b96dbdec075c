namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The settings of one sync run of a QuickBooks Online account: its session and the app's keys.
    /// </summary>
    public class QuickBooksOnlineConfig : QuickBooksSyncConfig
    {
        public QuickBooksSessionDetails SessionDetails { get; set; }

        public string ConsumerKey { get; set; }

        public string ConsumerKeySecret { get; set; }

        /// <summary>
        /// The name of an Intuit services type, e.g. "QuickBooksOnline".
        /// </summary>
        public string ServicesType { get; set; }
    }
}
