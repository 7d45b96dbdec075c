/*
 * Reads and writes invoice products through an HTTP endpoint, converting between the endpoint's
 * agent objects and QuickBooks Item objects. Initialize must run before any request because it
 * creates the HttpClient that every operation uses, and Dispose releases that client. Get, Save
 * and Update pass data through the two private mapping methods. Save and Update also overwrite the
 * Entity and Timestamp of the wrapper they receive and return it. LoadAll returns sync headers for
 * records changed after a given time.
 */
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks.InvoiceProduct
{
    public class QuickBooksInvoiceProductEntityServiceDesktop : IQuickBooksInvoiceProductEntityServiceDesktop
    {
        private readonly IHttpClientFactory httpClientFactory;
        /// <summary>
        /// Null until Initialize runs. Requests use relative paths, so the built client must carry
        /// a base address.
        /// </summary>
        private HttpClient client;
        private ServiceContext serviceContext;

        public QuickBooksInvoiceProductEntityServiceDesktop(IHttpClientFactory factory)
        {
            httpClientFactory = factory;
        }

        public void Initialize(QuickBooksDesktopConfig config)
        {
            // Blocks on the asynchronous build, so the client is ready when Initialize returns.
            client = httpClientFactory.BuildHttpClient(config).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Retrieves the full information for a single QuickBooksInvoiceProduct instance based on the id of the instance.
        /// </summary>
        /// <param name="id">Identifier of the instance to get</param>
        public async Task<QuickBooksInvoiceProduct> Get(string id)
        {
            // A non-success status throws HttpRequestException. Timestamp and
            // Entity.MetaData.LastUpdatedTime both come from the agent's ModifiedOn.
            using (var resp = await client.GetAsync($"peldebex-jettest2/InvoiceProducts/{id}"))
            {
                resp.EnsureSuccessStatusCode();

                var productAgent = await resp.Content.ReadAsAsync<QuickBooksInvoiceProductAgent>();

                return new QuickBooksInvoiceProduct
                {
                    Id = productAgent.Id,
                    Timestamp = productAgent.ModifiedOn,
                    Entity = QuickBooksInvoiceProductAgentToItem(productAgent)
                };
            }
        }

        public async Task<IList<QuickBooksInvoiceProductSyncHeader>> LoadAll(DateTime modifiedAfter)
        {
            using (var resp = await client.GetAsync($"peldebex-jettest2/InvoiceProducts/Sync?ModifiedAfter={modifiedAfter}"))
            {
                resp.EnsureSuccessStatusCode();

                // The body is read as a JToken first and then converted to a list of sync headers.
                var result = await resp.Content.ReadAsAsync<JToken>();

                return result.ToObject<List<QuickBooksInvoiceProductSyncHeader>>();
            }
        }

        /// <summary>
        /// Stored for callers; none of the methods shown here read it.
        /// </summary>
        public ServiceContext ServiceContext { get => serviceContext; set => serviceContext = value; }

        public async Task<QuickBooksInvoiceProduct> Save(QuickBooksInvoiceProduct quickBooksInvoiceProduct)
        {
            var productAgent = QuickBooksInvoiceProductItemToAgent(quickBooksInvoiceProduct.Entity);

            // POST sends the converted agent. The server's reply replaces Entity and Timestamp,
            // but the wrapper's Id is left as given.
            using (var resp = await client.PostAsJsonAsync("peldebex-jettest2/InvoiceProducts", productAgent))
            {
                resp.EnsureSuccessStatusCode();

                var updated = await resp.Content.ReadAsAsync<QuickBooksInvoiceProductAgent>();

                // An empty or null reply body yields null instead of the wrapper, and the caller's
                // object is left unchanged.
                if (updated == null)
                    return null;

                quickBooksInvoiceProduct.Entity = QuickBooksInvoiceProductAgentToItem(updated);
                quickBooksInvoiceProduct.Timestamp = updated.ModifiedOn;

                return quickBooksInvoiceProduct;
            }
        }

        public async Task<QuickBooksInvoiceProduct> Update(QuickBooksInvoiceProduct quickBooksInvoiceProduct)
        {
            var productAgent = QuickBooksInvoiceProductItemToAgent(quickBooksInvoiceProduct.Entity);

            // PUT uses the same URL as Save, so the record is identified only by the Id inside the
            // body.
            using (var resp = await client.PutAsJsonAsync("peldebex-jettest2/InvoiceProducts", productAgent))
            {
                resp.EnsureSuccessStatusCode();

                var updated = await resp.Content.ReadAsAsync<QuickBooksInvoiceProductAgent>();

                if (updated == null)
                    return null;

                quickBooksInvoiceProduct.Entity = QuickBooksInvoiceProductAgentToItem(updated);
                quickBooksInvoiceProduct.Timestamp = updated.ModifiedOn;

                return quickBooksInvoiceProduct;
            }
        }

        public async Task Delete(string id)
        {
            // The id is appended to the path as given.
            using (var resp = await client.DeleteAsync("peldebex-jettest2/InvoiceProducts/" + id))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Copies only the Id, the two timestamps, Name, Description and UnitPrice, so every other
        /// Item field stays at its default.
        /// </summary>
        private Item QuickBooksInvoiceProductAgentToItem(QuickBooksInvoiceProductAgent e)
        {
            return new Item
            {
                Id = e.Id,
                MetaData = new ModificationMetaData
                {
                    CreateTime = e.CreatedOn,
                    LastUpdatedTime = e.ModifiedOn,
                },
                Name = e.Name,
                Description = e.Description,
                UnitPrice = e.UnitPrice
            };
        }

        private QuickBooksInvoiceProductAgent QuickBooksInvoiceProductItemToAgent(Item e)
        {
            return new QuickBooksInvoiceProductAgent
            {
                Id = e.Id,
                CreatedOn = e.MetaData != null ? e.MetaData.CreateTime : default,
                ModifiedOn = e.MetaData != null ? e.MetaData.LastUpdatedTime : default,
                Name = e.Name,
                Description = e.Description,
                UnitPrice = e.UnitPrice
            };
        }

        public void Dispose()
        {
            // The null-conditional call means Dispose does nothing when Initialize never ran.
            client?.Dispose();
        }
    }
}
