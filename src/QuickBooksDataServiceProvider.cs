namespace PELDEBEX.ServerCluster.Sync.QuickBooks;

using System;
using System.Threading.Tasks;
using Intuit.Ipp.Core;
using Intuit.Ipp.DataService;
using Intuit.Ipp.Security;
using Server.Config;
using PELDEBEX.ServerCluster.Module;

/// <summary>
/// Represents a class that is responsible for providing data service instances for QuickBooks Online accounts.
/// Implements the IQuickBooksDataServiceProvider interface.
/// </summary>
public class QuickBooksDataServiceProvider : IQuickBooksDataServiceProvider
{
    /// <summary>
    /// Represents an instance of the ILocalAppSettingsDao class that provides access to local application settings.
    /// </summary>
    private readonly ILocalAppSettingsDao _localAppSettingsDao;

    /// <summary>
    /// Represents an instance of the IQuickBooksOnlineTokenService interface that is responsible for handling
    /// operations related to obtaining, refreshing, and managing QuickBooks Online access tokens.
    /// </summary>
    private readonly IQuickBooksOnlineTokenService _quickBooksOnlineTokenService;

    /// <summary>
    /// Initializes a new instance of the QuickBooksDataServiceProvider class.
    /// </summary>
    /// <param name="localAppSettingsDao">The instance of the LocalAppSettingsDao class.</param>
    /// <param name="quickBooksOnlineTokenService">The instance of the QuickBooksOnlineTokenService class.</param>
    public QuickBooksDataServiceProvider(ILocalAppSettingsDao localAppSettingsDao,
        IQuickBooksOnlineTokenService quickBooksOnlineTokenService)
    {
        _localAppSettingsDao = localAppSettingsDao;
        _quickBooksOnlineTokenService = quickBooksOnlineTokenService;
    }

    /// <summary>
    /// Retrieves the data service object for the specified QuickBooks Online configuration.
    /// </summary>
    /// <param name="config">The QuickBooks Online configuration.</param>
    /// <returns>The IDataService object representing the data service.</returns>
    public async Task<IDataService> GetDataService(QuickBooksOnlineConfig config)
    {
        return await Task.Run(() =>
        {
            // The refresh runs to completion before the validator is built, so the context always
            // carries the token stored on config after any renewal. Blocking here is inside
            // Task.Run, so it occupies a pool thread rather than the caller's.
            RefreshAccessToken(config).Wait();

            OAuth2RequestValidator validator = new OAuth2RequestValidator(config.SessionDetails.AccessToken);

            // Parsing ignores case; an unrecognised ServicesType throws before any service is
            // created, though a token refresh may already have been saved.
            if (!Enum.TryParse(config.ServicesType, true, out IntuitServicesType services))
                throw new ApplicationException($@"Unable to parse {config.ServicesType} to IntuitServicesType.");

            return new DataService(new ServiceContext(config.SessionDetails.RealmId, services, validator));
        });
    }

    /// <summary>
    /// Retrieves the service context for a QuickBooks Online account.
    /// </summary>
    /// <param name="config">The QuickBooksOnlineConfig object representing the configuration settings for the QuickBooks Online account.</param>
    /// <returns>The service context for the QuickBooks Online account.</returns>
    public async Task<ServiceContext> GetServiceContext(QuickBooksOnlineConfig config)
    {
        return await Task.Run(() =>
        {
            // Same ordering as GetDataService; GetResult rethrows the original exception instead
            // of wrapping it in an AggregateException as Wait does.
            RefreshAccessToken(config).GetAwaiter().GetResult();

            OAuth2RequestValidator validator = new OAuth2RequestValidator(config.SessionDetails.AccessToken);

            if (!Enum.TryParse(config.ServicesType, true, out IntuitServicesType services))
                throw new ApplicationException($@"Unable to parse {config.ServicesType} to IntuitServicesType.");

            return new ServiceContext(config.SessionDetails.RealmId, services, validator);
        });
    }

    /// <summary>
    /// Refreshes the access token if it has expired or expires within the next two minutes.
    /// </summary>
    /// <param name="config">The QuickBooks online configuration.</param>
    private async Task RefreshAccessToken(QuickBooksOnlineConfig config)
    {
        DateTime expireTime = config.SessionDetails.AccessTokenExpireDateTime;

        // Tokens are renewed up to two minutes early so a request started now does not expire
        // mid-flight. Example: expiry 10:05 UTC, now 10:04 UTC, 10:03 is not later than now, so a
        // refresh happens.
        if (expireTime.AddMinutes(-2) > DateTime.UtcNow)
            return;

        QuickBooksSessionDetails newSessionDetails = await new QuickBooksOauth2Broker(_localAppSettingsDao
            .QuickBooksOAuthConsumerKey, _localAppSettingsDao.QuickBooksOAuthConsumerSecret)
            .RefreshToken(config.SessionDetails);

        // New tokens are persisted before config is updated, so if saving throws, config keeps the
        // old session and the caller sees the failure.
        SaveSessionDetails(config.AccountId, newSessionDetails);

        // Replacing SessionDetails on the passed config lets later calls with the same object skip
        // the refresh until the new expiry nears.
        config.SessionDetails = newSessionDetails;
    }

    /// <summary>
    /// Saves the session details for a QuickBooks account.
    /// </summary>
    /// <param name="accountId">The account ID.</param>
    /// <param name="sessionDetails">The session details to be saved.</param>
    /// <exception cref="ApplicationException">
    /// Thrown when the QuickBooks Online token with the specified account ID is not found.
    /// </exception>
    private void SaveSessionDetails(Guid accountId, QuickBooksSessionDetails sessionDetails)
    {
        QuickBooksOnlineToken token = _quickBooksOnlineTokenService.Get(accountId);

        // A refresh for an account with no stored token record is treated as an error instead of
        // creating one.
        if (token == null)
            throw new ApplicationException($"Cannot find QuickBooks token with account id [{accountId}]");

        token.Realm = sessionDetails.RealmId;
        token.AccessToken = sessionDetails.AccessToken;
        token.AccessTokenExpireDateTime = sessionDetails.AccessTokenExpireDateTime;
        token.RefreshToken = sessionDetails.RefreshToken;
        token.RefreshTokenExpireDateTime = sessionDetails.RefreshTokenExpireDateTime;

        _quickBooksOnlineTokenService.Update(token);
    }
}
