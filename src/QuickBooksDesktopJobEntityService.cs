/*
 * Reads and writes QuickBooks Desktop job records through an HTTP API under api/jobs, and wraps
 * each returned record in a job object that carries its id and modification time. Initialize must
 * run first. It builds the HttpClient that every request method shares, and it reads a server
 * setting that decides whether Save and Update shorten text fields before sending. Get and Save
 * replace a missing custom-field holder with an empty one. Dispose releases the client that
 * Initialize built.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.Utils.Common;
using PELDEBEX.Utils.Web;

using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spring.Transaction.Interceptor;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksDesktopJobEntityService : IQuickBooksDesktopJobEntityService
    {
        // Static Fields.
        private static readonly ILogger Logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        // Readonly Fields.
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IServerSettingDao _serverSettingDao;

        // Private Fields
        private HttpClient _httpClient;
        /// <summary>
        /// Set only by Initialize; when true, TruncateStrings shortens the fields of every job
        /// passed to Save or Update.
        /// </summary>
        private bool _isTruncate;

        public QuickBooksDesktopJobEntityService(IHttpClientFactory factory, IServerSettingDao serverSettingDao)
        {
            _httpClientFactory = factory;
            _serverSettingDao = serverSettingDao;
        }

        /// <summary>
        /// Spring runs this method in a read-only transaction, which covers the server setting read
        /// below.
        /// </summary>
        [Transaction(ReadOnly = true)]
        public void Initialize(QuickBooksDesktopConfig config)
        {
            // Blocks until the asynchronous client build finishes. Every request method below uses
            // this client, so Initialize must come before them.
            _httpClient = _httpClientFactory.BuildHttpClient(config).GetAwaiter().GetResult();
            try
            {
                // This setting turns on truncation. A missing row, an unparsable value or a failed
                // read all leave truncation off.
                ServerSetting serverSetting = _serverSettingDao.Get(Constant.ServerSettingIdForCheckQuickBooksPOSTrimStrings);
                if (serverSetting != null)
                {
                    // TryParse writes false into the field when the text is not "true" or "false"
                    // in any letter case, so a value such as "yes" turns truncation off.
                    bool.TryParse(serverSetting.Value, out _isTruncate);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to see ITEM-ID setting");
                // Clears any value left by an earlier Initialize, so a failed read never leaves
                // truncation on.
                _isTruncate = false;
            }
        }

        public async Task<IList<QuickBooksJobtHeader>> LoadAll(DateTime modifiedAfter)
        {
            // The date goes into the path in its default string form, and the reply is read as a
            // JSON array of job headers.
            using (HttpResponseMessage httpResponseMessage = await _httpClient.GetAsync($"api/jobs/{modifiedAfter}"))
            {
                httpResponseMessage.EnsureSuccessResponse();
                JToken jToken = await httpResponseMessage.Content.ReadAsAsync<JToken>();
                return jToken.ToObject<List<QuickBooksJobtHeader>>();
            }
        }

        public async Task<QuickBooksJob> Get(string id)
        {
            using (HttpResponseMessage httpResponseMessage = await _httpClient.GetAsync($"api/jobs/{id}"))
            {
                httpResponseMessage.EnsureSuccessResponse();
                QuickBooksJobAgent agent = await httpResponseMessage.Content.ReadAsAsync<QuickBooksJobAgent>();
                // An empty holder lets callers read custom fields without checking for null.
                if (agent.CustomFieldAgent == null)
                {
                    agent.CustomFieldAgent = new QuickBooksCustomFieldAgent();
                }
                return new QuickBooksJob
                {
                    Id = agent.Id,
                    Timestamp = agent.ModifiedOn,
                    Entity = agent
                };
            }
        }

        public async Task<QuickBooksJob> Save(QuickBooksJob quickBooksJob)
        {
            // Runs before the null check below; TruncateStrings itself skips a job that has no
            // entity.
            TruncateStrings(quickBooksJob);
            if (quickBooksJob.Entity != null)
            {
                if (quickBooksJob.Entity.CustomFieldAgent == null)
                {
                    quickBooksJob.Entity.CustomFieldAgent = new QuickBooksCustomFieldAgent();
                }
                using (HttpResponseMessage httpResponseMessage = await _httpClient.PostAsJsonAsync("api/jobs", quickBooksJob.Entity))
                {
                    httpResponseMessage.EnsureSuccessResponse();
                    QuickBooksJobAgent agent = await httpResponseMessage.Content.ReadAsAsync<QuickBooksJobAgent>();
                    // A response body that deserializes to null gives null instead of a job
                    // wrapper.
                    return agent == null
                        ? null
                        : new QuickBooksJob
                        {
                            Id = agent.Id,
                            Timestamp = agent.ModifiedOn,
                            Entity = agent
                        };
                }
            }
            // With no entity, nothing is sent and the caller gets back the same object it passed
            // in.
            return quickBooksJob;
        }

        public async Task<QuickBooksJob> Update(QuickBooksJob quickBooksJob)
        {
            // Unlike Save, no entity or custom-field defaults are applied before the PUT.
            TruncateStrings(quickBooksJob);
            using var httpResponseMessage = await _httpClient.PutAsJsonAsync("api/jobs", quickBooksJob.Entity);
            httpResponseMessage.EnsureSuccessResponse();
            var agent = await httpResponseMessage.Content.ReadAsAsync<QuickBooksJobAgent>();
            return agent == null
                ? null
                : new QuickBooksJob
                {
                    Id = agent.Id,
                    Timestamp = agent.ModifiedOn,
                    Entity = agent
                };
        }

        public async Task Delete(string id)
        {

            // Only the status is checked; the response body is not read.
            using (var httpResponseMessage = await _httpClient.DeleteAsync("api/jobs/" + id))
            {
                httpResponseMessage.EnsureSuccessResponse();
            }
        }

        public void Dispose()
        {
            // Null-conditional because Initialize may never have built a client.
            _httpClient?.Dispose();
        }

        // Private methods.
        private void TruncateStrings(QuickBooksJob e)
        {
            // Shortens each listed text field to at most 41 characters and each custom-field value
            // to at most 30, changing the passed job in place. For example, a 50-character job
            // name keeps its first 41 characters, a 20-character name is unchanged, and a null
            // stays null.
            if (_isTruncate)
            {
                if (e?.Entity != null)
                {
                    e.Entity.CompanyName = e.Entity.CompanyName?.Substring(0, Math.Min(e.Entity.CompanyName.Length, 41));
                    e.Entity.CustomerFullName = e.Entity.CustomerFullName?.Substring(0, Math.Min(e.Entity.CustomerFullName.Length, 41));
                    e.Entity.JobName = e.Entity.JobName?.Substring(0, Math.Min(e.Entity.JobName.Length, 41));
                    e.Entity.BillAddrLine1 = e.Entity.BillAddrLine1?.Substring(0, Math.Min(e.Entity.BillAddrLine1.Length, 41));
                    e.Entity.BillAddrLine2 = e.Entity.BillAddrLine2?.Substring(0, Math.Min(e.Entity.BillAddrLine2.Length, 41));

                    e.Entity.ShipAddrLine1 = e.Entity.ShipAddrLine1?.Substring(0, Math.Min(e.Entity.ShipAddrLine1.Length, 41));
                    e.Entity.ShipAddrLine2 = e.Entity.ShipAddrLine2?.Substring(0, Math.Min(e.Entity.ShipAddrLine2.Length, 41));

                    if (e.Entity.CustomFieldAgent?.CustomFieldDictionary != null)
                    {
                        // Loops over a copy of the pairs so the loop body can write values back
                        // into the dictionary.
                        KeyValuePair<string, string>[] list = e.Entity.CustomFieldAgent.CustomFieldDictionary.ToList().ToArray();
                        foreach (KeyValuePair<string, string> pair in list)
                        {
                            e.Entity.CustomFieldAgent.CustomFieldDictionary[pair.Key] = pair.Value?.Substring(0, Math.Min(pair.Value.Length, 30));
                        }
                    }
                }
            }
        }
    }
}
