namespace PELDEBEX.ServerCluster.Sync.QuickBooks;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// Renews a QuickBooks Online session through the OAuth 2 token endpoint (refresh token grant).
/// </summary>
public class QuickBooksOauth2Broker
{
    private static readonly HttpClient _httpClient = new HttpClient();

    private readonly string _consumerKey;
    private readonly string _consumerSecret;

    public QuickBooksOauth2Broker(string consumerKey, string consumerSecret)
    {
        _consumerKey = consumerKey;
        _consumerSecret = consumerSecret;
    }

    /// <summary>
    /// The OAuth 2 token endpoint; the composition root sets it from the settings.
    /// </summary>
    public static string TokenUrl { get; set; }

    /// <summary>
    /// Trades the session's refresh token for new tokens; the realm stays, expiry times are UTC.
    /// </summary>
    /// <exception cref="AuthenticationException">Thrown when the endpoint refuses the refresh.</exception>
    public async Task<QuickBooksSessionDetails> RefreshToken(QuickBooksSessionDetails sessionDetails)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, TokenUrl);
        request.Content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "refresh_token",
            ["refresh_token"] = sessionDetails.RefreshToken
        });
        string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(_consumerKey + ":" + _consumerSecret));
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        using HttpResponseMessage response = await _httpClient.SendAsync(request);
        string body = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
            throw new AuthenticationException($"Token refresh failed: {(int)response.StatusCode} {body}");

        JObject reply = JObject.Parse(body);
        DateTime now = DateTime.UtcNow;
        return new QuickBooksSessionDetails
        {
            RealmId = sessionDetails.RealmId,
            AccessToken = (string)reply["access_token"],
            AccessTokenExpireDateTime = now.AddSeconds((double)reply["expires_in"]),
            RefreshToken = (string)reply["refresh_token"],
            RefreshTokenExpireDateTime = now.AddSeconds((double)reply["x_refresh_token_expires_in"])
        };
    }
}
