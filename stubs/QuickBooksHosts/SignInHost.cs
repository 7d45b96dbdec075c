// Stand-in for the QuickBooks Online sign-in service's OAuth 2 token endpoint: it answers the
// refresh-token grant that QuickBooksOauth2Broker sends with new random tokens.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace QuickBooksHosts
{
    /// <summary>
    /// The token refresh route of the sign-in stand-in.
    /// </summary>
    public static class SignInHost
    {
        public const string TokenPath = "/oauth2/v1/tokens/bearer";

        public static void Map(QuickBooksHostsServer server)
        {
            server.Map("POST", TokenPath, (request, _) => RefreshToken(request));
        }

        private static (int, object) RefreshToken(HttpListenerRequest request)
        {
            // The client authenticates as "Basic base64(key:secret)" with a non-empty key.
            string authorization = request.Headers["Authorization"] ?? "";
            string credentials = "";
            if (authorization.StartsWith("Basic ", StringComparison.Ordinal))
            {
                try
                {
                    credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
                }
                catch (FormatException)
                {
                }
            }

            if (credentials.IndexOf(':') < 1)
                return (401, new { error = "invalid_client" });

            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            if (form["grant_type"] != "refresh_token")
                return (400, new { error = "unsupported_grant_type" });
            if (string.IsNullOrEmpty(form["refresh_token"]))
                return (400, new { error = "invalid_grant" });

            return (200, new
            {
                access_token = Guid.NewGuid().ToString("N"),
                refresh_token = Guid.NewGuid().ToString("N"),
                token_type = "bearer",
                expires_in = 3600,
                x_refresh_token_expires_in = 8726400
            });
        }
    }
}
