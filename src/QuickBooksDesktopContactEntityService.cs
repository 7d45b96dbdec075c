/*
 * Synchronises customer contacts with a remote HTTP service under the QuickBooksPosClone routes.
 * It converts between the Intuit Customer entity and the QuickBooksCustomerAgent transfer object
 * that the service sends and receives. Initialize must run first: it builds the HttpClient and
 * reads a server setting that turns field truncation on, and until then every HTTP method hits a
 * null client. Get and LoadAllHeaders deserialize JSON responses. Save and Update map a Customer
 * to an agent, optionally truncating fields, send it, and copy the returned agent back onto the
 * same wrapper. The _hasTrimStrings flag is the shared state that TrimString and
 * TrimStringsIfExist consult, and Dispose releases the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Intuit.Ipp.Data;
using Intuit.Ipp.QueryFilter;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Spring.Transaction.Interceptor;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;
using PELDEBEX.Utils.Common;
using PELDEBEX.Utils.Web;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Each instance owns one HttpClient, created in Initialize and released in Dispose.
    /// </summary>
    public class QuickBooksDesktopContactEntityService :
        IQuickBooksDesktopContactEntityService, IDisposable
    {
        /// <summary>
        /// The logger is static, so all instances share it, and its category comes from the
        /// declaring type found through reflection.
        /// </summary>
        private static readonly ILogger Logger =
            AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);       

        private readonly IHttpClientFactory _httpClientFactory;

        private readonly IServerSettingDao _serverSettingDao;

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private HttpClient _httpClient;

        /// <summary>
        /// Defaults to false, and stays false when the setting is missing, unparsable or its lookup
        /// throws. While false, TrimString returns inputs unchanged and custom field values are not
        /// shortened.
        /// </summary>
        private bool _hasTrimStrings;


        public QuickBooksDesktopContactEntityService(IHttpClientFactory factory, IServerSettingDao serverSettingDao)
        {
            _httpClientFactory = factory;
            _serverSettingDao = serverSettingDao;
        }

        [Transaction(ReadOnly = true)]
        public void Initialize(
            QuickBooksDesktopConfig config)
        {
            // Blocks on the asynchronous client build. This call sits outside the try block, so a
            // failure here reaches the caller instead of being logged.
            _httpClient = _httpClientFactory.BuildHttpClient(config).GetAwaiter().GetResult();
            try
            {
                // Any exception from the setting lookup is logged and leaves truncation disabled.
                var setting = _serverSettingDao.Get(Constant.ServerSettingIdForCheckQuickBooksPOSTrimStrings);

                if (setting != null)
                {
                    // TryParse is case-insensitive and writes false when parsing fails, so "True"
                    // enables truncation and "yes" leaves it off.
                    Boolean.TryParse(setting.Value, out _hasTrimStrings);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "TrimStrings error");
                _hasTrimStrings = false;
            }
        }

        /// <summary>
        /// The DateTime is written into the query string with its default ToString, so the text the
        /// service receives follows the current culture's format.
        /// </summary>
        public async Task<IList<QuickBooksContactHeader>> LoadAllHeaders(DateTime modifiedAfter)
        {
            using var response = await _httpClient.GetAsync($"QuickBooksPosClone/CustomerHeaders?modifiedAfter={modifiedAfter}");

            response.EnsureSuccessResponse();

            // Reads the body as a JToken first and then converts it to a list of headers.
            var token = await response.Content.ReadAsAsync<JToken>();

            return token.ToObject<List<QuickBooksContactHeader>>();
        }

        /// <summary>
        /// Loading headers by a list of IDs is not supported, so this overload always throws
        /// NotSupportedException.
        /// </summary>
        public Task<IList<QuickBooksContactHeader>> LoadAllHeaders(IList<string> contactIds)
        {
            throw new NotSupportedException();
        }

        public async Task<QuickBooksCustomer> Get(string id)
        {
            // The id is placed directly into the route path.
            using var response = await _httpClient.GetAsync($"QuickBooksPosClone/Customer/{id}");

            response.EnsureSuccessResponse();

            var agent = await response.Content.ReadAsAsync<QuickBooksCustomerAgent>();

            // Timestamp takes ModifiedOn, the same value that MapToCustomer stores in
            // Entity.MetaData.LastUpdatedTime.
            var quickBooksCustomer = new QuickBooksCustomer
            {
                Id = agent.Id,
                Timestamp = agent.ModifiedOn,
                Entity = MapToCustomer(agent)
            };            

            // When the agent has no custom fields, the wrapper's CustomFields is left unset.
            // Otherwise ToList copies the fields into a new list.
            if (agent.CustomFields != null)
            {
                quickBooksCustomer.CustomFields = agent.CustomFields.ToList();
            }            

            return quickBooksCustomer;
        }

        [Transaction]
        public async Task<QuickBooksCustomer> Save(QuickBooksCustomer quickBooksCustomer)
        {
            // MapToCustomerAgent applies the per-field length limits. Custom fields are attached
            // before TrimStringsIfExist runs, because otherwise their values would be sent
            // untruncated.
            var agent = MapToCustomerAgent(quickBooksCustomer.Entity);
            // The agent shares the caller's list, so truncating custom field values also changes
            // the caller's objects.
            agent.CustomFields = quickBooksCustomer.CustomFields;

            TrimStringsIfExist(agent);

            using var response = await _httpClient.PostAsJsonAsync("QuickBooksPosClone/NewCustomer", agent);

            response.EnsureSuccessResponse();

            var result = await response.Content.ReadAsAsync<QuickBooksCustomerAgent>();

            // A null response body returns null, and the wrapper's Id, Entity and Timestamp are
            // left as they were.
            if (result == null)
            {
                return null;
            }

            // The same wrapper instance is updated and returned. Entity is replaced by a new
            // Customer built from the server's reply, so the caller's original Customer object is
            // not modified.
            quickBooksCustomer.Id = result.Id;
            quickBooksCustomer.Entity = MapToCustomer(result);
            quickBooksCustomer.Timestamp = result.ModifiedOn;

            return quickBooksCustomer;
        }

        [Transaction]
        public async Task<QuickBooksCustomer> Update(QuickBooksCustomer quickBooksCustomer)
        {
            var agent = MapToCustomerAgent(quickBooksCustomer.Entity);
            agent.CustomFields = quickBooksCustomer.CustomFields;

            TrimStringsIfExist(agent);

            // Update sends a PUT to the same NewCustomer route that Save posts to, and the
            // record's identity travels in the body as agent.Id.
            using var response = await _httpClient.PutAsJsonAsync("QuickBooksPosClone/NewCustomer", agent);

            response.EnsureSuccessResponse();

            var result = await response.Content.ReadAsAsync<QuickBooksCustomerAgent>();

            if (result == null)
            {
                return null;
            }

            quickBooksCustomer.Id = result.Id;
            quickBooksCustomer.Entity = MapToCustomer(result);
            quickBooksCustomer.Timestamp = result.ModifiedOn;

            return quickBooksCustomer;
        }

        [Transaction]
        public async Task Delete(string id)
        {
            using var response = await _httpClient.DeleteAsync($"QuickBooksPosClone/Customer/{id}");

            response.EnsureSuccessResponse();
        }

        /// <summary>
        /// Allocates both addresses and every phone and email object even when the agent's values
        /// are null, so a Customer read back has non-null sub-objects with possibly null fields.
        /// </summary>
        private Customer MapToCustomer(QuickBooksCustomerAgent agent)
        {
            var customer = new Customer();

            customer.Id = agent.Id;

            customer.MetaData = new ModificationMetaData();
            customer.MetaData.CreateTime = agent.CreatedOn;
            customer.MetaData.LastUpdatedTime = agent.ModifiedOn;

            #region Address

            customer.BillAddr = new PhysicalAddress();
            customer.BillAddr.Line1 = agent.BillAddrLine1;
            customer.BillAddr.Line2 = agent.BillAddrLine2;
            customer.BillAddr.Line3 = agent.BillAddrLine3;
            customer.BillAddr.Line4 = agent.BillAddrLine4;
            customer.BillAddr.Line5 = agent.BillAddrLine5;
            customer.BillAddr.City = agent.BillAddrCity;
            customer.BillAddr.Country = agent.BillAddrCountry;
            customer.BillAddr.CountrySubDivisionCode = agent.BillAddrCountrySubDivisionCode;
            customer.BillAddr.PostalCode = agent.BillAddrPostalCode;
            customer.BillAddr.Note = agent.BillAddrNote;

            customer.ShipAddr = new PhysicalAddress();
            customer.ShipAddr.Line1 = agent.ShipAddrLine1;
            customer.ShipAddr.Line2 = agent.ShipAddrLine2;
            customer.ShipAddr.Line3 = agent.ShipAddrLine3;
            customer.ShipAddr.Line4 = agent.ShipAddrLine4;
            customer.ShipAddr.Line5 = agent.ShipAddrLine5;
            customer.ShipAddr.City = agent.ShipAddrCity;
            customer.ShipAddr.Country = agent.ShipAddrCountry;
            customer.ShipAddr.CountrySubDivisionCode = agent.ShipAddrCountrySubDivisionCode;
            customer.ShipAddr.PostalCode = agent.ShipAddrPostalCode;
            customer.ShipAddr.Note = agent.ShipAddrNote;

            #endregion

            customer.GivenName = agent.FirstName;
            customer.MiddleName = agent.MiddleName;
            customer.FamilyName = agent.LastName;
            // JobTitle maps to Suffix and FullName to DisplayName, mirroring the reverse mapping
            // in MapToCustomerAgent.
            customer.Suffix = agent.JobTitle;
            customer.DisplayName = agent.FullName;
            customer.Title = agent.Title;
            customer.Notes = agent.Notes;
            customer.CompanyName = agent.CompanyName;

            customer.PrimaryPhone = new TelephoneNumber();
            customer.PrimaryPhone.FreeFormNumber = agent.Phone;
            customer.PrimaryEmailAddr = new EmailAddress();
            customer.PrimaryEmailAddr.Address = agent.Email;
            customer.AlternatePhone = new TelephoneNumber();
            customer.AlternatePhone.FreeFormNumber = agent.AltPhone;
            customer.Mobile = new TelephoneNumber();
            customer.Mobile.FreeFormNumber = agent.Mobile;
            customer.Fax = new TelephoneNumber();
            customer.Fax.FreeFormNumber = agent.Fax;

            return customer;
        }

        /// <summary>
        /// Null address, phone or email objects on the Customer are skipped, leaving those agent
        /// fields at their defaults.
        /// </summary>
        private QuickBooksCustomerAgent MapToCustomerAgent(Customer customer)
        {
            var agent = new QuickBooksCustomerAgent();

            agent.Id = customer.Id;
            if (customer.MetaData != null)
            {
                agent.CreatedOn = customer.MetaData.CreateTime;
                agent.ModifiedOn = customer.MetaData.LastUpdatedTime;
            }

            if (customer.BillAddr != null)
            {
                // With truncation on, a 45-character first line is cut to its first 41 characters.
                // A shorter line is kept whole.
                agent.BillAddrLine1 = TrimString(customer.BillAddr.Line1, 41);
                agent.BillAddrLine2 = TrimString(customer.BillAddr.Line2, 41);
                agent.BillAddrLine3 = customer.BillAddr.Line3;
                agent.BillAddrLine4 = customer.BillAddr.Line4;
                agent.BillAddrLine5 = customer.BillAddr.Line5;
                agent.BillAddrCity = TrimString(customer.BillAddr.City, 30);
                agent.BillAddrCountry = TrimString(customer.BillAddr.Country, 30);
                agent.BillAddrCountrySubDivisionCode = TrimString(customer.BillAddr.CountrySubDivisionCode, 20);
                agent.BillAddrPostalCode = TrimString(customer.BillAddr.PostalCode, 12);
                agent.BillAddrNote = customer.BillAddr.Note;
            }

            if (customer.ShipAddr != null)
            {
                agent.ShipAddrLine1 = TrimString(customer.ShipAddr.Line1, 41);
                agent.ShipAddrLine2 = TrimString(customer.ShipAddr.Line2, 41);
                agent.ShipAddrLine3 = customer.ShipAddr.Line3;
                agent.ShipAddrLine4 = customer.ShipAddr.Line4;
                agent.ShipAddrLine5 = customer.ShipAddr.Line5;
                agent.ShipAddrCity = TrimString(customer.ShipAddr.City, 30);
                agent.ShipAddrCountry = TrimString(customer.ShipAddr.Country, 30);
                agent.ShipAddrCountrySubDivisionCode = TrimString(customer.ShipAddr.CountrySubDivisionCode, 20);
                agent.ShipAddrPostalCode = TrimString(customer.ShipAddr.PostalCode, 12);
                agent.ShipAddrNote = customer.ShipAddr.Note;
            }

            agent.FirstName = TrimString(customer.GivenName, 25);
            // MiddleName has the tightest limit: a 7-character value becomes its first 5
            // characters.
            agent.MiddleName = TrimString(customer.MiddleName, 5);
            agent.LastName = TrimString(customer.FamilyName, 25);
            agent.JobTitle = TrimString(customer.Suffix, 41);
            agent.FullName = TrimString(customer.DisplayName, 41);
            agent.Title = TrimString(customer.Title, 15);
            // Notes are copied without truncation.
            agent.Notes = customer.Notes;
            agent.CompanyName = TrimString(customer.CompanyName, 41);

            if (customer.PrimaryPhone != null)
            {
                agent.Phone = customer.PrimaryPhone.FreeFormNumber;
            }

            if (customer.PrimaryEmailAddr != null)
            {
                agent.Email = customer.PrimaryEmailAddr.Address;
            }

            if (customer.Fax != null)
            {
                agent.Fax = customer.Fax.FreeFormNumber;
            }

            if (customer.Mobile != null)
            {
                agent.Mobile = customer.Mobile.FreeFormNumber;
            }

            if (customer.AlternatePhone != null)
            {
                agent.AltPhone = customer.AlternatePhone.FreeFormNumber;
            }

            return agent;
        }

        /// <summary>
        /// Runs only when truncation is enabled. It cuts every custom field value to at most 30
        /// characters in place and leaves null values as null.
        /// </summary>
        private void TrimStringsIfExist(QuickBooksCustomerAgent agent)
        {
            if (_hasTrimStrings)
            {
                if (agent.CustomFields != null)
                {
                    foreach (QuickBooksCustomField customField in agent.CustomFields)
                    {
                        // A 35-character value becomes its first 30 characters, and a 10-character
                        // value is unchanged.
                        customField.Value = customField.Value?.Substring(0, Math.Min(customField.Value.Length, 30));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the input unchanged when truncation is off. Otherwise it keeps at most maxLength
        /// leading characters and returns null for null. For example, a 31-character city with
        /// limit 30 loses its last character.
        /// </summary>
        public string TrimString(string input, int maxLength)
        {
            if (!_hasTrimStrings)
            {
                return input;
            }

            return input?.Substring(0, Math.Min(input.Length, maxLength));
        }

        public void Dispose()
        {
            // The null-conditional call makes this a no-op when Initialize never ran.
            _httpClient?.Dispose();
        }
    }
}
