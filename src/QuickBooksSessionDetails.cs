namespace PELDEBEX.ServerCluster.Sync.QuickBooks;

using System;

/// <summary>
/// The OAuth 2 session of a QuickBooks Online company: its realm, tokens and their expiry times.
/// </summary>
public class QuickBooksSessionDetails
{
    public string RealmId { get; set; }

    public string AccessToken { get; set; }

    public DateTime AccessTokenExpireDateTime { get; set; }

    public string RefreshToken { get; set; }

    public DateTime RefreshTokenExpireDateTime { get; set; }
}
