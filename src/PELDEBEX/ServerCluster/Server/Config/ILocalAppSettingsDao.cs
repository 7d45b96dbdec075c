namespace PELDEBEX.ServerCluster.Server.Config
{
    /// <summary>
    /// Settings of this installation.
    /// </summary>
    public interface ILocalAppSettingsDao
    {
        string QuickBooksOAuthConsumerKey { get; }

        string QuickBooksOAuthConsumerSecret { get; }
    }
}
