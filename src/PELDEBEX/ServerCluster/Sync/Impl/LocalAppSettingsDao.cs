/*
 * Exposes two OAuth consumer credentials as read-only properties, each looked up by key in a
 * settings collection passed in at construction; nothing is cached or checked.
 */
using System.Collections.Specialized;
using PELDEBEX.ServerCluster.Server.Config;

namespace PELDEBEX.ServerCluster.Sync.Impl
{
    /// <summary>
    /// Reads the installation settings from the start program's appSettings.
    /// </summary>
    public class LocalAppSettingsDao : ILocalAppSettingsDao
    {
        private readonly NameValueCollection _settings;

        public LocalAppSettingsDao(NameValueCollection settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Each read goes to the collection again, and a missing key yields null.
        /// </summary>
        public string QuickBooksOAuthConsumerKey => _settings["QuickBooksOAuthConsumerKey"];

        public string QuickBooksOAuthConsumerSecret => _settings["QuickBooksOAuthConsumerSecret"];
    }
}
