using System.Net.Http;

namespace PELDEBEX.Utils.Web
{
    /// <summary>
    /// Response checks.
    /// </summary>
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Throws on a status other than success, with the status and the body in the message.
        /// </summary>
        public static HttpResponseMessage EnsureSuccessResponse(this HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                var body = response.Content?.ReadAsStringAsync().Result;
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {body}");
            }

            return response;
        }
    }
}
