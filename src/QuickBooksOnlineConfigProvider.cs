/*
 * Builds the sync configuration for a QuickBooks Online account. It merges the generic settings
 * from baseSyncConfig with the account's OAuth token details and with the consumer key and secret
 * read from local app settings.
 */
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineConfigProvider : ConfigProvider
    {
        /// <summary>
        /// Queried on each BuildConfig call rather than once in the constructor.
        /// </summary>
        private readonly ILocalAppSettingsDao _localAppSettingsDao;

        public QuickBooksOnlineConfigProvider(ILocalAppSettingsDao localAppSettingsDao, string configFile) :
            base(configFile)
        {
            _localAppSettingsDao = localAppSettingsDao;
        }

        protected override SyncConfig BuildConfig(AccountBase account, SyncConfig baseSyncConfig)
        {
            // The cast throws InvalidCastException for any other AccountBase type, so this
            // provider needs QuickBooks Online accounts.
            var qbOAccount = (QuickBooksOnlineAccount)account;
            // Realm, both tokens and their expiry times are copied as they stand; nothing here
            // checks or refreshes an expired token.
            var sessionDetails = new QuickBooksSessionDetails
            {
                RealmId = qbOAccount.Token.Realm,
                AccessToken = qbOAccount.Token.AccessToken,
                AccessTokenExpireDateTime = qbOAccount.Token.AccessTokenExpireDateTime,
                RefreshToken = qbOAccount.Token.RefreshToken,
                RefreshTokenExpireDateTime = qbOAccount.Token.RefreshTokenExpireDateTime
            };

            // Mode, enabled state and all six add, update and delete direction flags pass through
            // from baseSyncConfig unchanged. The account's email address becomes AccountName, and
            // a null CategoryIds becomes an empty list, so the result never holds null there.
            var qbOConfig = new QuickBooksOnlineConfig
            {
                UserId = qbOAccount.OwnerId,
                SyncMode = baseSyncConfig.SyncMode,
                IsEnabled = baseSyncConfig.IsEnabled,
                IsSyncAddFromInfoFlo = baseSyncConfig.IsSyncAddFromInfoFlo,
                IsSyncUpdateFromInfoFlo = baseSyncConfig.IsSyncUpdateFromInfoFlo,
                IsSyncDeleteFromInfoFlo = baseSyncConfig.IsSyncDeleteFromInfoFlo,
                IsSyncAddFromExternal = baseSyncConfig.IsSyncAddFromExternal,
                IsSyncUpdateFromExternal = baseSyncConfig.IsSyncUpdateFromExternal,
                IsSyncDeleteFromExternal = baseSyncConfig.IsSyncDeleteFromExternal,
                AccountId = qbOAccount.Id,
                AccountName = qbOAccount.EmailAddress,
                SessionDetails = sessionDetails,
                CategoryIds = baseSyncConfig.CategoryIds ?? new System.Collections.Generic.List<System.Guid>(),
                DefaultCategoryId = baseSyncConfig.DefaultCategoryId,
                ConsumerKey = _localAppSettingsDao.QuickBooksOAuthConsumerKey,
                ConsumerKeySecret = _localAppSettingsDao.QuickBooksOAuthConsumerSecret,
                ServicesType = "QuickBooksOnline"
            };


            return qbOConfig;
        }
    }
}
