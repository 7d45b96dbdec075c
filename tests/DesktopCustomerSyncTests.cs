/*
 * Runs the customer sync step of a QuickBooks Desktop account against an agent server started
 * in-process, and checks the data on both sides. Each test gets its own temp store, a saved
 * default QuickBooks config and its own agent. Sync creates the account on its first call with
 * every add, update and delete direction enabled, then runs the contact sync param through
 * QuickBooksEntitySyncService. Helpers write and edit the agent's Customer records directly and
 * map ids both ways through the Desktop header pairs. Failure is judged from the progress list,
 * which gathers every step the test has run.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Model;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The customer step of a QuickBooks Desktop account in the store, run as QuickBooksDesktopSyncService
    /// runs it, against the Desktop agent stand-in.
    /// </summary>
    public class DesktopCustomerSyncTests : IDisposable
    {
        private readonly TempFolder _temp = new TempFolder();
        private readonly QuickBooksComposition _qb;
        private readonly DesktopAgent _agent;
        /// <summary>
        /// One progress service per test collects the results of every Sync call, so Failed also
        /// sees failures from earlier runs in the same test.
        /// </summary>
        private readonly QuickBooksSyncProgressService _progress = new QuickBooksSyncProgressService();
        private readonly Guid _ownerId = Guid.NewGuid();

        public DesktopCustomerSyncTests()
        {
            _qb = new QuickBooksComposition(new NameValueCollection
            {
                ["DatabaseFile"] = _temp.File("store.db"),
                ["DataFolder"] = _temp.File("data")
            });
            _qb.QuickBooksConfigService.Save(new QuickBooksConfig());
            // The agent's data folder sits under the temp folder.
            _agent = new DesktopAgent(_temp.File("agent"));
        }

        public void Dispose()
        {
            // Stops the agent before the temp folder it writes to is deleted.
            _agent.Dispose();
            _temp.Dispose();
        }

        private void Sync(string accessId = DesktopAgent.AccessId)
        {
            // The account is saved only once per test, so later calls reuse it and their accessId
            // argument has no effect.
            if (!_qb.AccountService.LoadAll().Any())
            {
                var all = new AccountSyncConfig
                {
                    IsEnabled = true,
                    IsSyncAddFromInfoFlo = true, IsSyncUpdateFromInfoFlo = true, IsSyncDeleteFromInfoFlo = true,
                    IsSyncAddFromExternal = true, IsSyncUpdateFromExternal = true, IsSyncDeleteFromExternal = true
                };
                _agent.SaveAccount(_ownerId, new QuickBooksAccountConfig { ContactSyncConfig = all, ContactSyncCategories = new AccountSyncCategories() }, accessId);
            }

            // Single holds because only this method creates accounts in this store.
            AccountBase account = _qb.AccountService.LoadAll().Single();
            // The sender account header is set to the owner id before the step runs.
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);
            QuickBooksSyncParam param = _qb.QuickBooksSyncParamProvider.GetQuickBooksContactSyncParam(_qb.DesktopContactSyncService);
            _qb.QuickBooksEntitySyncService.Sync(account, _qb.DesktopConfigProvider, param, _progress);
        }

        /// <summary>
        /// True if any recorded progress entry has the Failed status.
        /// </summary>
        private bool Failed() => _progress.GetProgressList(0).Item2.Any(p => p.Status == AsyncRequestStatus.Failed);

        /// <summary>
        /// Adds a record with a new 32-digit hex id and equal creation and modification times of
        /// now, so the next sync sees it as new.
        /// </summary>
        private string AddAgentCustomer(object fields)
        {
            JObject record = JObject.FromObject(fields);
            record["Id"] = Guid.NewGuid().ToString("N");
            record["CreatedOn"] = record["ModifiedOn"] = DateTime.UtcNow;
            // Records passes the stored list to the callback and returns the callback's result,
            // which AgentCustomer uses; here 0 is a throwaway result.
            _agent.Store.Records("Customer", list => { list.Add(record); return 0; });
            return (string)record["Id"];
        }

        /// <summary>
        /// A null change deletes the record; otherwise the change is applied and ModifiedOn is
        /// moved to now so the next sync takes it as an update.
        /// </summary>
        private void ChangeAgentCustomer(string id, Action<JObject> change) => _agent.Store.Records("Customer", list =>
        {
            JObject record = list.SingleOrDefault(r => (string)r["Id"] == id);
            if (change == null) list.Remove(record);
            else { change(record); record["ModifiedOn"] = DateTime.UtcNow; }
            return 0;
        });

        private JObject AgentCustomer(Guid infoFloId)
        {
            // Maps the store id to the agent id through the Desktop header pair, then finds that
            // single record.
            string id = _qb.DesktopContactHeaderPairRepositoryService.GetExternalId(infoFloId, AccountType.QuickBooksDesktop);
            return _agent.Store.Records("Customer", list => list.Single(r => (string)r["Id"] == id));
        }

        private InfoFloCustomer ServerCustomer(string customerId)
        {
            // The reverse mapping: agent id to store id, then the customer loaded from the store.
            return _qb.InfoFloCustomerService.Get(_qb.DesktopContactHeaderPairRepositoryService.GetInfoFloId(customerId, AccountType.QuickBooksDesktop));
        }

        [Fact]
        public void AgentCustomersArriveAsContactAndCompany_ChangesFollow_DeletedIsDeleted()
        {
            // Ann has first and last names and is expected to arrive as a contact; Acme has only a
            // company name and is expected as a company.
            string ann = AddAgentCustomer(new { FirstName = "Ann", LastName = "Lee", FullName = "Ann Lee", Email = "ann@example.com", BillAddrCity = "Springfield" });
            string acme = AddAgentCustomer(new { CompanyName = "Acme", FullName = "Acme", Email = "info@acme.example" });

            Sync();

            ContactLong contact = ServerCustomer(ann).Contact;
            Assert.Equal(("Ann", "Lee", "ann@example.com", "Springfield"),
                (contact.Contact.FirstName, contact.Contact.LastName, contact.EmailAddresses.Single().Email, contact.PostAddresses.Single().City));
            Assert.Equal("Acme", ServerCustomer(acme).Company.Company.CompanyName);

            ChangeAgentCustomer(ann, r => r["LastName"] = "Lee-Smith");
            // CompanyName and FullName change together.
            ChangeAgentCustomer(acme, r => r["CompanyName"] = r["FullName"] = "Acme Ltd");
            Sync();

            Assert.Equal("Lee-Smith", ServerCustomer(ann).Contact.Contact.LastName);
            Assert.Equal("Acme Ltd", ServerCustomer(acme).Company.Company.CompanyName);

            // Removing the record on the agent is expected to delete the linked contact from the
            // store on the next sync.
            ChangeAgentCustomer(ann, null);
            Sync();

            Assert.Null(_qb.InfoFloCustomerService.Get(contact.Id));
            Assert.False(Failed());
        }

        [Fact]
        public void ServerContactAndCompanyArePostedToTheAgent_ChangesArePut_TrimmedWhenSet()
        {
            // Turns the trim setting on; with it the asserts expect the middle name cut from nine
            // characters to five and the long company name cut to its first 41 characters.
            new ServerSettingDao().Save(new ServerSetting { SettingId = Constant.ServerSettingIdForCheckQuickBooksPOSTrimStrings, Value = "true" });
            var bob = new ContactLong { Contact = new PELDEBEX.ServerCluster.Entity.Contact { FirstName = "Bob", MiddleName = "Alexander", LastName = "Stone", OwnerId = _ownerId } };
            bob.EmailAddresses.Add(new PELDEBEX.ServerCluster.Property.EmailAddress { Email = "bob@example.com", IsDefault = true });
            bob = _qb.ContactService.Save(bob, false);
            CompanyLong globex = _qb.CompanyService.Save(new CompanyLong { Company = new PELDEBEX.ServerCluster.Entity.Company { CompanyName = "Globex", OwnerId = _ownerId } });

            Sync();

            JObject person = AgentCustomer(bob.Id);
            Assert.Equal(("Bob", "Alexa", "Stone", "bob@example.com"), ((string)person["FirstName"], (string)person["MiddleName"], (string)person["LastName"], (string)person["Email"]));
            Assert.Equal("Globex", (string)AgentCustomer(globex.Id)["CompanyName"]);

            bob.Contact.LastName = "Stones";
            // ModifiedOn is set by hand so the change is newer than the last sync and counts as an
            // update.
            bob.Contact.ModifiedOn = DateTime.UtcNow;
            _qb.ContactService.Update(bob);
            globex.Company.CompanyName = "Globex Corporation of the Americas and Europe Ltd";
            globex.Company.ModifiedOn = DateTime.UtcNow;
            _qb.CompanyService.Update(globex);
            Sync();

            Assert.Equal("Stones", (string)AgentCustomer(bob.Id)["LastName"]);
            // Exactly the first 41 characters of the new name.
            Assert.Equal("Globex Corporation of the Americas and Eu", (string)AgentCustomer(globex.Id)["CompanyName"]);
            Assert.False(Failed());
        }

        [Fact]
        public void WrongAccessIdFailsTheLogin_TheStepReportsAFailure()
        {
            // HttpClientFactory keeps its token in a process-wide static set once; empty it so this
            // step logs in (acceptable in a test only).
            typeof(HttpClientFactory).GetField("_securityToken", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The agent does hold a customer, so an empty store afterwards comes from the failed
            // login and not from a lack of data.
            AddAgentCustomer(new { FirstName = "Ann", LastName = "Lee", FullName = "Ann Lee" });

            // This is the first Sync of the test, so the account is saved with an access id the
            // agent does not accept.
            Sync("wrong-access");

            Assert.True(Failed());
            // No contacts of the owner from the minimum sync date on, with no category filter.
            Assert.Empty(_qb.ContactService.LoadAll(_ownerId, Constants.MinSyncDate, new System.Collections.Generic.HashSet<Guid>()));
        }
    }
}
