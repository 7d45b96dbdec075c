using System.Net.Http;
using System.Net.Security;

namespace PELDEBEX.Utils.Web
{
    /// <summary>
    /// An HttpClient that also trusts a server certificate issued to the given company name (the
    /// desktop agent's own certificate).
    /// </summary>
    public class HttpClientExtension : HttpClient
    {
        public HttpClientExtension(string certificateCompanyName)
            : base(new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                    errors == SslPolicyErrors.None || certificate?.Subject.Contains("CN=" + certificateCompanyName) == true
            }, true)
        {
        }
    }
}
