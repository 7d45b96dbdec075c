namespace PELDEBEX.ServerCluster.Server.Config
{
    /// <summary>
    /// The settings of this server installation.
    /// </summary>
    public interface ILocalAppSettingsDao
    {
        string QuickBooksOAuthConsumerKey { get; }

        string QuickBooksOAuthConsumerSecret { get; }
    }
}
