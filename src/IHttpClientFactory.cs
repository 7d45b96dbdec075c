using System.Net.Http;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Builds an HTTP client logged in to the agent of a QuickBooks Desktop account.
    /// </summary>
    public interface IHttpClientFactory
    {
        Task<HttpClient> BuildHttpClient(QuickBooksDesktopConfig quickBooksDesktopConfig);
    }
}
