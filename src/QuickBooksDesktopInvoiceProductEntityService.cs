/*
 * Reads and writes invoice products over HTTP at relative paths under invoice-product, translating
 * between the JSON agent shape the endpoint uses and the Intuit.Ipp Item held in each
 * QuickBooksInvoiceProduct wrapper. Initialize must run first, because it alone sets the
 * HttpClient that every request method shares; before that the field is null. Get, Save and Update
 * pass each reply through ConvertToQuickBooksInvoiceProductRaw, and Save and Update send the
 * output of ConvertToQuickBooksInvoiceProductAgent. As a result, only Id, Name, Description,
 * UnitPrice and the two timestamps survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Newtonsoft.Json.Linq;
using PELDEBEX.Utils.Web;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopInvoiceProductEntityService : IQuickBooksInvoiceProductEntityServiceDesktop
    {
        private readonly IHttpClientFactory httpClientFactory;
        /// <summary>
        /// Null until Initialize runs; Dispose releases it.
        /// </summary>
        private HttpClient httpClient;
        private ServiceContext serviceContext;

        public QuickBooksDesktopInvoiceProductEntityService(IHttpClientFactory factory)
        {
            httpClientFactory = factory;
        }

        public void Initialize(QuickBooksDesktopConfig config)
        {
            // Blocks until the factory's task completes, so the client exists as soon as
            // Initialize returns.
            httpClient = httpClientFactory.BuildHttpClient(config)
              .GetAwaiter().GetResult();
        }

        public async Task<IList<QuickBooksInvoiceProductSyncHeader>> LoadAllHeaders(DateTime modifiedAfter)
        {
            using (var response = await httpClient.GetAsync($"invoice-product?modified-after={modifiedAfter}"))
            {
                response.EnsureSuccessResponse();
                // The body is read as a raw JToken and then mapped, so the JSON must be an array
                // of header objects.
                return (await response.Content.ReadAsAsync<JToken>()).ToObject<List<QuickBooksInvoiceProductSyncHeader>>();
            }
        }

        public Task<IList<QuickBooksInvoiceProductSyncHeader>> LoadAllHeaders(IList<string> entityIds)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Stored only; no method in this class reads it.
        /// </summary>
        public ServiceContext ServiceContext { get => serviceContext; set => serviceContext = value; }

        public async Task<QuickBooksInvoiceProduct> Get(string id)
        {
            using (var response = await httpClient.GetAsync("invoice-product/" + id))
            {
                response.EnsureSuccessResponse();
                var agent = await response.Content.ReadAsAsync<QuickBooksInvoiceProductAgent>();
                // Id and Timestamp go onto the wrapper as well as into the Item, so the wrapper
                // and its Entity start out agreeing.
                return new QuickBooksInvoiceProduct
                {
                    Id = agent.Id,
                    Timestamp = agent.ModifiedOn,
                    Entity = ConvertToQuickBooksInvoiceProductRaw(agent)
                };
            }
        }

        /// <summary>
        /// Mutates and returns the instance passed in rather than a new one.
        /// </summary>
        public async Task<QuickBooksInvoiceProduct> Save(QuickBooksInvoiceProduct quickBooksInvoiceProduct)
        {
            // A null Entity makes the converter read Id from null and throw.
            var invoiceProduct = ConvertToQuickBooksInvoiceProductAgent(quickBooksInvoiceProduct.Entity);
            using (var response = await httpClient.PostAsJsonAsync("invoice-product", invoiceProduct))
            {
                response.EnsureSuccessResponse();
                var updatedInvoiceProduct = await response.Content.ReadAsAsync<QuickBooksInvoiceProductAgent>();
                // A null reply returns null and leaves the caller's wrapper exactly as it was
                // passed in.
                if (updatedInvoiceProduct == null)
                    return null;

                // The server's reply, not the values sent, becomes the wrapper's state, including
                // any Id the server assigned.
                quickBooksInvoiceProduct.Entity = ConvertToQuickBooksInvoiceProductRaw(updatedInvoiceProduct);
                quickBooksInvoiceProduct.Id = updatedInvoiceProduct.Id;
                quickBooksInvoiceProduct.Timestamp = updatedInvoiceProduct.ModifiedOn;
                return quickBooksInvoiceProduct;
            }
        }

        /// <summary>
        /// Same flow as Save but uses PUT, with the same null-reply and in-place update rules.
        /// </summary>
        public async Task<QuickBooksInvoiceProduct> Update(QuickBooksInvoiceProduct quickBooksInvoiceProduct)
        {
            var invoiceProduct = ConvertToQuickBooksInvoiceProductAgent(quickBooksInvoiceProduct.Entity);
            using (var response = await httpClient.PutAsJsonAsync("invoice-product", invoiceProduct))
            {
                response.EnsureSuccessResponse();
                var updatedInvoiceProduct = await response.Content.ReadAsAsync<QuickBooksInvoiceProductAgent>();
                if (updatedInvoiceProduct == null)
                    return null;

                quickBooksInvoiceProduct.Entity = ConvertToQuickBooksInvoiceProductRaw(updatedInvoiceProduct);
                quickBooksInvoiceProduct.Id = updatedInvoiceProduct.Id;
                quickBooksInvoiceProduct.Timestamp = updatedInvoiceProduct.ModifiedOn;
                return quickBooksInvoiceProduct;
            }
        }

        public async Task Delete(string id)
        {
            // Only the status check runs; the response body is never read.
            using (var response = await httpClient.DeleteAsync("invoice-product/" + id))
                response.EnsureSuccessResponse();
        }

        private Item ConvertToQuickBooksInvoiceProductRaw(QuickBooksInvoiceProductAgent quickBooksInvoiceProduct)
        {
            var item = new Item();
            item.Id = quickBooksInvoiceProduct.Id;
            // MetaData is always created fresh, so the Item's times come only from the agent's
            // CreatedOn and ModifiedOn.
            item.MetaData = new ModificationMetaData();
            item.MetaData.CreateTime = quickBooksInvoiceProduct.CreatedOn;
            item.MetaData.LastUpdatedTime = quickBooksInvoiceProduct.ModifiedOn;
            item.Name = quickBooksInvoiceProduct.Name;
            item.Description = quickBooksInvoiceProduct.Description;
            item.UnitPrice = quickBooksInvoiceProduct.UnitPrice;
            return item;
        }

        private QuickBooksInvoiceProductAgent ConvertToQuickBooksInvoiceProductAgent(Item item)
        {
            var invoiceProduct = new QuickBooksInvoiceProductAgent();
            invoiceProduct.Id = item.Id;
            // An Item without MetaData leaves the new agent's CreatedOn and ModifiedOn at their
            // initial values, so no times from the Item are sent.
            if (item.MetaData != null)
            {
                invoiceProduct.CreatedOn = item.MetaData.CreateTime;
                invoiceProduct.ModifiedOn = item.MetaData.LastUpdatedTime;
            }
            invoiceProduct.Name = item.Name;
            invoiceProduct.Description = item.Description;
            invoiceProduct.UnitPrice = item.UnitPrice;
            return invoiceProduct;
        }

        public void Dispose()
        {
            // The null check covers a service disposed before Initialize ever ran.
            httpClient?.Dispose();
        }
    }
}
