/*
 * Sends payment requests to a desktop payments REST endpoint over an HttpClient built from the
 * desktop config. Initialize must run before Get, Save, Update or Delete, because those methods
 * use the client it sets. Each call sends one request under /api/payments and checks the response
 * for success. All calls except Delete then read the body as a JSON token and convert it to
 * QuickBooksInvoicePayment. LoadAll returns a new empty list, FindById returns its argument
 * unchanged, and ServiceContext stays null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using PELDEBEX.Utils.Web;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopInvoicePaymentEntityService : IQuickBooksDesktopInvoicePaymentEntityService
    {
        private readonly ServiceContext serviceContext = null;
        private readonly IHttpClientFactory _httpClientFactory;
        private HttpClient _httpClient;

        public QuickBooksDesktopInvoicePaymentEntityService(IHttpClientFactory factory)
        {
            _httpClientFactory = factory;
        }

        public void Initialize(QuickBooksDesktopConfig config)
        {
            // Blocks on the asynchronous factory call, so the client is ready when Initialize
            // returns.
            _httpClient = _httpClientFactory.BuildHttpClient(config).GetAwaiter().GetResult();

        }

        public System.Collections.Generic.IList<Payment> LoadAll(DateTime modifiedAfter)
        {
            return new System.Collections.Generic.List<Payment>();
        }

        /// <summary>
        /// Get access to the service context currently used.
        /// </summary>
        public ServiceContext ServiceContext => serviceContext;

        public async Task<QuickBooksInvoicePayment> Get(string id)
        {
            // The path is relative, so the base address comes from the client the factory built.
            // The id is appended as given: for example, id 42 requests /api/payments/42.
            using (var response = await _httpClient.GetAsync("/api/payments/" + id))
            {
                response.EnsureSuccessResponse();
                // Reading the body as a JToken and then calling ToObject applies Newtonsoft's JSON
                // mapping to produce the payment type.
                var payment = await response.Content.ReadAsAsync<Newtonsoft.Json.Linq.JToken>();
                return payment.ToObject<QuickBooksInvoicePayment>();
            }
        }

        public async Task<QuickBooksInvoicePayment> Save(QuickBooksInvoicePayment quickBooksInvoicePayment)
        {

            using (var response = await _httpClient.PostAsJsonAsync("/api/payments", quickBooksInvoicePayment))
            {
                response.EnsureSuccessResponse();
                var payment = await response.Content.ReadAsAsync<Newtonsoft.Json.Linq.JToken>();
                return payment.ToObject<QuickBooksInvoicePayment>();
            }
        }

        public async Task<QuickBooksInvoicePayment> Update(QuickBooksInvoicePayment quickBooksInvoicePayment)
        {
            // The payment's own Id selects the resource, so it must be set before Update is
            // called.
            using (var response = await _httpClient.PutAsJsonAsync("/api/payments/" + quickBooksInvoicePayment.Id, quickBooksInvoicePayment))
            {
                response.EnsureSuccessResponse();
                var payment = await response.Content.ReadAsAsync<Newtonsoft.Json.Linq.JToken>();
                return payment.ToObject<QuickBooksInvoicePayment>();
            }
        }

        public async Task Delete(string id)
        {
            using (var response = await _httpClient.DeleteAsync("/api/payments/" + id))
            {
                response.EnsureSuccessResponse();
            }
        }

        #region IDisposable
        public void Dispose()
        {
            // The null-conditional call means disposing before Initialize does nothing.
            _httpClient?.Dispose();
        }
        #endregion

        public T FindById<T>(T item) where T : IEntity
        {
            return item;
        }
    }
}
