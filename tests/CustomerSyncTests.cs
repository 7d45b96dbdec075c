/*
 * Runs the QuickBooks Online customer step from end to end. Each test gets its own store file,
 * data folder and QuickBooks Online company folder, all under one temp folder. The constructor
 * builds the composition on those paths, resets the saved options and creates the company folder
 * for the realm. It also stores an enabled account with all six sync flags on and a token that is
 * valid for an hour. Sync repeats the calls QuickBooksOnlineSyncService makes. Between runs the
 * tests change records on one side or both, then follow the header pairs to read the other side.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.DataService;
using Newtonsoft.Json.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Model;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;
using EmailAddress = Intuit.Ipp.Data.EmailAddress;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The customer step of a QuickBooks Online account in the store, run as QuickBooksOnlineSyncService
    /// runs it, against a company of the QuickBooks Online stand-in.
    /// </summary>
    public class CustomerSyncTests : IDisposable
    {
        /// <summary>
        /// The company id of the data service, and also the folder name under qbo where that
        /// company's records are kept as files.
        /// </summary>
        private const string Realm = "4620";

        private readonly TempFolder _temp = new TempFolder();
        private readonly QuickBooksComposition _qb;
        private readonly DataService _books;
        private readonly QuickBooksSyncProgressService _progress = new QuickBooksSyncProgressService();
        private readonly Guid _ownerId = Guid.NewGuid();
        /// <summary>
        /// The account's id also keys the account's entry in data/QuickBooksSyncResult.json.
        /// </summary>
        private readonly Guid _accountId;

        public CustomerSyncTests()
        {
            _qb = new QuickBooksComposition(new NameValueCollection
            {
                ["DatabaseFile"] = _temp.File("store.db"),
                ["DataFolder"] = _temp.File("data"),
                ["QuickBooksOnlineStoreRoot"] = _temp.File("qbo")
            });
            // The options are kept for the process: start from the defaults.
            _qb.QuickBooksConfigService.Save(new QuickBooksConfig());
            // The company folder must exist before the data service adds its first customer.
            Directory.CreateDirectory(_temp.File("qbo/" + Realm));
            _books = new DataService(new ServiceContext(Realm, IntuitServicesType.QuickBooksOnline, null));
            // Every direction is allowed here. A test turns flags off for one run through the
            // flags argument of Sync.
            var all = new AccountSyncConfig
            {
                IsEnabled = true,
                IsSyncAddFromInfoFlo = true, IsSyncUpdateFromInfoFlo = true, IsSyncDeleteFromInfoFlo = true,
                IsSyncAddFromExternal = true, IsSyncUpdateFromExternal = true, IsSyncDeleteFromExternal = true
            };
            _accountId = new ObjectDao<QuickBooksOnlineAccount>().Save(new QuickBooksOnlineAccount
            {
                OwnerId = _ownerId,
                EmailAddress = "books@example.com",
                Enabled = true,
                Config = new QuickBooksAccountConfig { ContactSyncConfig = all, ContactSyncCategories = new AccountSyncCategories() }
            }).Id;
            // The token is stored under the account's id, and its access token expires an hour
            // from now.
            new ObjectDao<QuickBooksOnlineToken>().Save(new QuickBooksOnlineToken
            {
                Id = _accountId, Realm = Realm, AccessToken = "a", RefreshToken = "r", AccessTokenExpireDateTime = DateTime.UtcNow.AddHours(1)
            });
        }

        public void Dispose()
        {
            _temp.Dispose();
        }

        /// <summary>
        /// The customer step as QuickBooksOnlineSyncService runs it, with the account's flags and mode
        /// changed as given.
        /// </summary>
        private void Sync(Action<AccountSyncConfig> flags = null, SyncMode mode = SyncMode.TwoWay)
        {
            // The store holds exactly one account. The mode and flag changes below are made on
            // this loaded object, which is what the sync is given.
            var account = (QuickBooksOnlineAccount)_qb.AccountService.LoadAll().Single();
            account.Config.SyncMode = mode;
            flags?.Invoke(account.Config.ContactSyncConfig);
            // The owner goes into the context header before the services run. Contacts that arrive
            // from QuickBooks carry this owner.
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);
            QuickBooksSyncParam param = _qb.QuickBooksSyncParamProvider.GetQuickBooksContactSyncParam(_qb.OnlineContactSyncService);
            var config = (QuickBooksOnlineConfig)_qb.QuickBooksEntitySyncService.GetSyncConfig(account, _qb.OnlineConfigProvider, param);
            // Authorize must finish before CacheAll, and the cache must load or the test stops
            // before syncing.
            _qb.OnlineContactEntityService.Authorize(config).Wait();
            Assert.True(_qb.OnlineContactEntityService.CacheAll());
            _qb.QuickBooksEntitySyncService.Sync(account, _qb.OnlineConfigProvider, param, _progress);
            // A single record that fails shows up as a progress message, not as a Failed entry. So
            // this check catches a failed step, and a test can still expect a failure message.
            Assert.DoesNotContain(Progress(), p => p.Status == AsyncRequestStatus.Failed);
        }

        /// <summary>
        /// Item2 of the result is the list of progress entries whose messages and statuses the
        /// tests check.
        /// </summary>
        private IList<AsyncRequestProgress> Progress() => _progress.GetProgressList(0).Item2;

        /// <summary>
        /// Creates a person when company is null and a company otherwise. The display name is the
        /// company name, or given and family name joined by a space. Every customer gets the same
        /// phone and bill address.
        /// </summary>
        private Customer AddCustomer(string given, string family, string company, string email, string notes = null)
        {
            return _books.Add(new Customer
            {
                GivenName = given,
                FamilyName = family,
                CompanyName = company,
                DisplayName = company ?? given + " " + family,
                Notes = notes,
                Active = true,
                ActiveSpecified = true,
                PrimaryEmailAddr = new EmailAddress { Address = email },
                PrimaryPhone = new TelephoneNumber { FreeFormNumber = "+1 212 555 0100" },
                BillAddr = new PhysicalAddress { Line1 = "1 Main St", City = "Springfield" }
            });
        }

        /// <summary>
        /// The contact is owned by the test owner, with the e-mail, if any, as its default. The
        /// more callback can add fields before the save.
        /// </summary>
        private ContactLong SaveContact(string first, string last, string email, Action<ContactLong> more = null)
        {
            var contact = new ContactLong { Contact = new PELDEBEX.ServerCluster.Entity.Contact { FirstName = first, LastName = last, OwnerId = _ownerId } };
            if (email != null) contact.EmailAddresses.Add(new PELDEBEX.ServerCluster.Property.EmailAddress { Email = email, IsDefault = true });
            more?.Invoke(contact);
            return _qb.ContactService.Save(contact, false);
        }

        /// <summary>
        /// Goes from the QuickBooks id to the server id through the header pair, then loads that
        /// record. Tests expect null where no server customer is linked.
        /// </summary>
        private InfoFloCustomer ServerCustomer(string customerId)
        {
            return _qb.InfoFloCustomerService.Get(_qb.OnlineContactHeaderPairRepositoryService.GetInfoFloId(customerId, AccountType.QuickBooksOnline));
        }

        /// <summary>
        /// The reverse lookup: from the server id to the QuickBooks id through the pair, then the
        /// customer is read from the company.
        /// </summary>
        private Customer BooksCustomer(Guid infoFloId)
        {
            return _books.FindById(new Customer { Id = _qb.OnlineContactHeaderPairRepositoryService.GetExternalId(infoFloId, AccountType.QuickBooksOnline) });
        }

        /// <summary>
        /// Ann has no company name, so she arrives as a contact; Acme arrives as a company. The
        /// phone "+1 212 555 0100" is stored as "+1 212 5550100".
        /// </summary>
        [Fact]
        public void QuickBooksCustomersArriveAsContactAndCompany_ChangesFollow_InactiveIsDeleted()
        {
            Customer ann = AddCustomer("Ann", "Lee", null, "ann@example.com");
            Customer acme = AddCustomer(null, null, "Acme", "info@acme.example");

            Sync();

            ContactLong contact = ServerCustomer(ann.Id).Contact;
            CompanyLong company = ServerCustomer(acme.Id).Company;
            Assert.Equal(("Ann", "Lee", "ann@example.com", "+1 212 5550100", "1 Main St", "Springfield"),
                (contact.Contact.FirstName, contact.Contact.LastName, contact.EmailAddresses.Single().Email,
                    contact.PhoneNumbers.Single().FullNumber, contact.PostAddresses.Single().Street1, contact.PostAddresses.Single().City));
            Assert.Equal(("Acme", "info@acme.example", "+1 212 5550100", "1 Main St"),
                (company.Company.CompanyName, company.EmailAddresses.Single().Email, company.PhoneNumbers.Single().FullNumber, company.PostAddresses.Single().Street1));
            Assert.Contains(Progress(), p => p.Message == "Added Customer 'Acme' from QuickBooks");
            Assert.Equal(_ownerId, contact.Contact.OwnerId);

            // The server holds the number twice under other labels: the first is taken for QuickBooks' primary phone.
            PELDEBEX.ServerCluster.Property.PhoneNumber number = contact.PhoneNumbers.Single();
            number.Label = "Work";
            contact.PhoneNumbers.Add(new PELDEBEX.ServerCluster.Property.PhoneNumber { Label = "Other", CountryCode = number.CountryCode, AreaCode = number.AreaCode, LocalNumber = number.LocalNumber });
            // Each server change in these tests is stamped with the current time before Update, so
            // the next run sees it as a new change.
            contact.Contact.ModifiedOn = DateTime.UtcNow;
            _qb.ContactService.Update(contact);
            ann.FamilyName = "Lee-Smith";
            // The returned customer is kept because Ann is updated again below; Acme is not, so
            // its result is dropped.
            ann = _books.Update(ann);
            acme.CompanyName = "Acme Ltd";
            _books.Update(acme);
            // This run must send the contact with two numbers without a failed step, and bring
            // both QuickBooks changes back.
            Sync();

            Assert.Equal("Lee-Smith", ServerCustomer(ann.Id).Contact.Contact.LastName);
            Assert.Equal("Acme Ltd", ServerCustomer(acme.Id).Company.Company.CompanyName);

            ann.Active = false;
            _books.Update(ann);
            Sync();

            // Once Ann is inactive in QuickBooks, the server record with the id linked earlier is
            // gone.
            Assert.Null(_qb.InfoFloCustomerService.Get(contact.Id));
        }

        [Fact]
        public void ServerContactAndCompanyAreAddedToQuickBooks_ChangesFollow()
        {
            // A number without a label is sent as the primary phone.
            var unlabelled = new PELDEBEX.ServerCluster.Property.PhoneNumber { LocalNumber = "5550100" };
            // The same unlabelled number object is added to both the contact and the company.
            ContactLong bob = SaveContact("Bob", "Stone", "bob@example.com", c => c.PhoneNumbers.Add(unlabelled));
            var globexLong = new CompanyLong { Company = new PELDEBEX.ServerCluster.Entity.Company { CompanyName = "Globex", OwnerId = _ownerId } };
            globexLong.PhoneNumbers.Add(unlabelled);
            CompanyLong globex = _qb.CompanyService.Save(globexLong);

            Sync();

            Customer person = BooksCustomer(bob.Id);
            // The display name is built from the first and last name, and the new customer is
            // active.
            Assert.Equal(("Bob", "Stone", "Bob Stone", "bob@example.com", true), (person.GivenName, person.FamilyName, person.DisplayName, person.PrimaryEmailAddr.Address, person.Active));
            Assert.Equal(("Globex", "Globex"), (BooksCustomer(globex.Id).CompanyName, BooksCustomer(globex.Id).DisplayName));
            Assert.Equal(("5550100", "5550100"), (person.PrimaryPhone.FreeFormNumber, BooksCustomer(globex.Id).PrimaryPhone.FreeFormNumber));

            bob.Contact.LastName = "Stones";
            bob.Contact.ModifiedOn = DateTime.UtcNow;
            _qb.ContactService.Update(bob);
            globex.Company.CompanyName = "Globex Corp";
            globex.Company.ModifiedOn = DateTime.UtcNow;
            _qb.CompanyService.Update(globex);
            Sync();

            Assert.Equal("Stones", BooksCustomer(bob.Id).FamilyName);
            Assert.Equal("Globex Corp", BooksCustomer(globex.Id).CompanyName);
        }

        /// <summary>
        /// The first run has adds from QuickBooks off, yet it still stores a time. The later runs
        /// show which customers are read again.
        /// </summary>
        [Fact]
        public void OutcomeIsStored_NextRunReadsOnlyWhatQuickBooksChangedSince()
        {
            Customer ann = AddCustomer("Ann", "Lee", null, "ann@example.com");
            Customer cy = AddCustomer("Cy", "Young", null, "cy@example.com");
            Sync(f => f.IsSyncAddFromExternal = false);

            JToken stored = JObject.Parse(File.ReadAllText(_temp.File("data/QuickBooksSyncResult.json")))[_accountId.ToString()]["Customer"];
            // The stored time is the latest QuickBooks change seen, Cy's, which was added after
            // Ann, even though nothing was added in that run.
            Assert.Equal(cy.MetaData.LastUpdatedTime, (DateTime)stored["LastSyncedExternalDateTime"]);

            Customer bob = AddCustomer("Bob", "Stone", null, "bob@example.com");
            Sync();
            Sync();

            // Ann is older than the stored time, so she is not read again (the bound is inclusive);
            // in the last run Cy is linked and not read: unchanged, not gone.
            Assert.Null(ServerCustomer(ann.Id));
            Assert.NotNull(ServerCustomer(cy.Id));
            Assert.NotNull(ServerCustomer(bob.Id));
        }

        /// <summary>
        /// The first run adds nothing from QuickBooks. Later, new server contacts are linked to
        /// existing customers rather than sent as copies.
        /// </summary>
        [Fact]
        public void WithAddsFromQuickBooksOffNothingArrives_MatchesByEmailOrNameAreLinkedNotDuplicated()
        {
            Customer ann = AddCustomer("Ann", "Lee", null, "ann@example.com");
            Sync(f => f.IsSyncAddFromExternal = false);
            Assert.Empty(_qb.ContactService.LoadAll(_ownerId, Constants.MinSyncDate, new HashSet<Guid>()));

            // The first name differs from Ann's, so only the e-mail can make this match. The next
            // contact has no e-mail, so only its name can match.
            ContactLong byEmail = SaveContact("Annie", "Lee", "ann@example.com");
            ContactLong byName = SaveContact("Bob", "Stone", null);
            Customer bob = AddCustomer("Bob", "Stone", null, null);
            Sync();

            Assert.Equal(byEmail.Id, ServerCustomer(ann.Id).Id);
            Assert.Equal(byName.Id, ServerCustomer(bob.Id).Id);
            // Exactly two contacts remain, so neither match created a duplicate on the server.
            Assert.Equal(2, _qb.ContactService.LoadAll(_ownerId, Constants.MinSyncDate, new HashSet<Guid>()).Count);

            // Name parts joined with no space: an e-mail still matches.
            new ServerSettingDao().Save(new ServerSetting { Key = "DistinctConnectCharacter", Value = "False" });
            ContactLong cyServer = SaveContact("Cy", "Young", "cy@example.com");
            Customer cy = AddCustomer("Cy", "Young", null, "cy@example.com");
            Sync();

            Assert.Equal(cyServer.Id, ServerCustomer(cy.Id).Id);
        }

        /// <summary>
        /// A server custom field is mapped to the QuickBooks Notes field, so a value is carried
        /// both ways in one run.
        /// </summary>
        [Fact]
        public void MappedCustomFieldIsCarriedBothWays()
        {
            new ObjectDao<ContactMeta>().Save(new ContactMeta { Name = "region", Description = "Region", });
            var mapping = new QuickBooksCustomerMapping { MappingType = CustomerMappingType.InfoFloInfo };
            // The mapping names the field "Region", the meta's description. The value is kept in
            // the contact's extension under the meta's name, "region".
            mapping.InfoFloFieldPropertyDictionary["Region"] = new FieldProperty { FieldName = "Region", IsCustomField = true };
            mapping.QuickBooksFieldPropertyDictionary["Notes"] = new FieldProperty { FieldPropertyName = "Notes" };
            mapping.QuickBooksFieldMappingDictionary["region"] = new QuickBooksFieldMapping
            {
                InfoFloValues = "{Region}", QuickBooksProperties = "{Notes}", QuickBooksDataFormat = "^(.*)$",
                QuickBooksValues = "{Notes}", InfoFloProperties = "{Region}", InfoFloDataFormat = "^(.*)$"
            };
            _qb.QuickBooksCustomerMappingDao.SaveOrUpdate(new[] { mapping });
            ContactLong bob = SaveContact("Bob", "Stone", null, c => c.Extension = new ContactExtension { Extensions = { ["region"] = "North" } });
            Customer ann = AddCustomer("Ann", "Lee", null, "ann@example.com", "South");

            Sync();

            Assert.Equal("North", BooksCustomer(bob.Id).Notes);
            // Ann's Notes value, "South", arrives in the new contact's extension under "region".
            Assert.Equal("South", ServerCustomer(ann.Id).Contact.Extension.Extensions["region"]);
        }

        /// <summary>
        /// Merging the synced contact into another contact moves the QuickBooks pair to the one
        /// that is kept.
        /// </summary>
        [Fact]
        public void MergedContactKeepsTheQuickBooksLink()
        {
            Customer ann = AddCustomer("Ann", "Lee", null, "ann@example.com");
            Sync();
            Guid merged = ServerCustomer(ann.Id).Id;
            ContactLong survivor = SaveContact("Ann", "Lee-Smith", null);

            _qb.OnlineContactHeaderPairRepositoryService.MergeContact(_ownerId, new[] { merged }, survivor.Id);

            Assert.Equal(survivor.Id, _qb.OnlineContactHeaderPairRepositoryService.GetInfoFloId(ann.Id, AccountType.QuickBooksOnline));
            Assert.Null(_qb.OnlineContactHeaderPairRepositoryService.GetExternalId(merged, AccountType.QuickBooksOnline));
        }

        /// <summary>
        /// A record changed on both sides: the mode picks the side; two-way takes the later change.
        /// </summary>
        [Theory]
        [InlineData(SyncMode.TwoWay, true, "Books")]
        [InlineData(SyncMode.TwoWay, false, "Server")]
        [InlineData(SyncMode.InfoFloWins, true, "Server")]
        [InlineData(SyncMode.ExternalWins, false, "Books")]
        public void ConflictIsDecidedByTheSyncMode(SyncMode mode, bool booksChangedLast, string winner)
        {
            Customer ann = AddCustomer("Ann", "Lee", null, "ann@example.com");
            Sync();
            ContactLong contact = ServerCustomer(ann.Id).Contact;
            // Changes the server copy and stamps it with the current time.
            void ChangeOnServer()
            {
                contact.Contact.LastName = "Server";
                contact.Contact.ModifiedOn = DateTime.UtcNow;
                _qb.ContactService.Update(contact);
            }
            // This only edits the local object; QuickBooks sees the change only when Update is
            // called below.
            ann.FamilyName = "Books";
            // When QuickBooks changes last, the server is changed first. So for TwoWay and true,
            // the QuickBooks time is later and "Books" wins on both sides.
            if (booksChangedLast) ChangeOnServer();
            ann = _books.Update(ann);
            if (!booksChangedLast) ChangeOnServer();

            Sync(mode: mode);

            Assert.Equal(winner, ServerCustomer(ann.Id).Contact.Contact.LastName);
            // The customer is read fresh from the company, so both sides must end up with the
            // winning last name.
            Assert.Equal(winner, _books.FindById(new Customer { Id = ann.Id }).FamilyName);
        }

        [Fact]
        public void SwitchedOffFlagsStopUpdatesDeletesAndAdds()
        {
            Customer ann = AddCustomer("Ann", "Lee", null, "ann@example.com");
            Customer bob = AddCustomer("Bob", "Stone", null, "bob@example.com");
            Sync();
            ann.FamilyName = "Changed";
            _books.Update(ann);
            bob.Active = false;
            _books.Update(bob);
            ContactLong cy = SaveContact("Cy", "Young", "cy@example.com");

            // The chained assignment turns off three flags: updates and deletes from QuickBooks,
            // and adds from the server.
            Sync(f => f.IsSyncUpdateFromExternal = f.IsSyncDeleteFromExternal = f.IsSyncAddFromInfoFlo = false);

            // The QuickBooks name change is not taken, Bob's inactive customer does not delete his
            // server record, and Cy is never sent.
            Assert.Equal("Lee", ServerCustomer(ann.Id).Contact.Contact.LastName);
            Assert.NotNull(ServerCustomer(bob.Id));
            Assert.Null(_qb.OnlineContactHeaderPairRepositoryService.GetExternalId(cy.Id, AccountType.QuickBooksOnline));
        }

        [Fact]
        public void FailingRecordIsReportedAndTheOthersStillSync()
        {
            // A customer gone from QuickBooks can no longer be updated.
            ContactLong gone = SaveContact("Al", "Gone", "al@example.com");
            Sync();
            // Deleting the customer's file removes it from the QuickBooks company, so updating it
            // later must fail.
            File.Delete(_temp.File($"qbo/{Realm}/Customer/{BooksCustomer(gone.Id).Id}.json"));
            gone.Contact.LastName = "Bad";
            gone.Contact.ModifiedOn = DateTime.UtcNow;
            _qb.ContactService.Update(gone);
            ContactLong bob = SaveContact("Bob", "Stone", "bob@example.com");

            Sync();

            // Bob is still added in the same run in which Al's update fails.
            Assert.Equal("Stone", BooksCustomer(bob.Id).FamilyName);
            // The failure is reported as a message naming the entity and direction.
            Assert.Contains(Progress(), p => p.Message.StartsWith("Customer UpdateFromInfoFlo failed"));
        }
    }
}
