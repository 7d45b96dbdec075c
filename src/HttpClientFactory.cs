/*
 * Builds an HttpClient for the year-end sync service of a QuickBooks Desktop server, with its base
 * address taken from the configured server name and port. The first call in the process logs in to
 * get a security token. That token is kept in a static field shared by all instances and reused
 * for every client built later. Each client then gets the token header and an XML Accept header.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using PELDEBEX.Utils;
using PELDEBEX.Utils.Common;
using PELDEBEX.Utils.Web;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class HttpClientFactory : IHttpClientFactory
    {
        #region Private Member Variables

        /// <summary>
        /// Set only by a successful login below and never cleared here, so one token serves every
        /// config passed in afterwards.
        /// </summary>
        private static string _securityToken;
        private static readonly object HttpClientLock = new object();

        #endregion Private Member Variables

        #region Public Methods

        public async Task<HttpClient> BuildHttpClient(QuickBooksDesktopConfig quickBooksDesktopConfig)
        {
            var httpClient = new HttpClientExtension(quickBooksDesktopConfig.QuickBooksDesktopDetails.CertificateCompanyName)
            {
                BaseAddress = new System.Uri($"{quickBooksDesktopConfig.QuickBooksDesktopDetails.ServerName}:{quickBooksDesktopConfig.QuickBooksDesktopDetails.Port}")
            };
            // Double-checked locking: this outer test skips the lock once a token exists, and the
            // inner test stops a thread that waited on the lock from logging in a second time.
            if (_securityToken == null)
            {
                using (TimedLock.Lock(HttpClientLock))
                {
                    if (_securityToken == null)
                    {
                        var logInObject = new Dictionary<string, string>
                            { { GlobalConstants.YearEndDataServiceIdPropertyName, quickBooksDesktopConfig.QuickBooksDesktopDetails.AccessId } };
                        try
                        {
                            // Posts the access ID under the service's ID property name and reads
                            // the response body as the token string, waiting synchronously while
                            // the lock is held.
                            using (var response = httpClient.PostAsJsonAsync("/YearEndSync/login", logInObject).GetAwaiter().GetResult())
                            {
                                response.EnsureSuccessResponse();
                                _securityToken = response.Content.ReadAsAsync<string>().GetAwaiter().GetResult();
                            }
                        }
                        catch
                        {
                            // The caller gets no client on a failed login, so this one is released.
                            httpClient.Dispose();
                            throw;
                        }
                    }
                }
            }

            // Clearing first leaves each client with exactly the token header and the Accept
            // header set below.
            httpClient.DefaultRequestHeaders.Clear();
            // If the login body held no string, the header is sent with an empty value.
            httpClient.DefaultRequestHeaders.Add(GlobalConstants.YearEndDataServiceSecurityTokenPropertyName, _securityToken ?? "");
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/xml"));

            return await Task.FromResult(httpClient);
        }

        #endregion Public Methods
    }
}
