// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
// The local server stand-in checks no token, so the token is not kept.
namespace Intuit.Ipp.Security
{
    /// <summary>
    /// Carries the OAuth 2 access token of a context.
    /// </summary>
    public class OAuth2RequestValidator
    {
        public OAuth2RequestValidator(string accessToken)
        {
        }
    }
}
