/*
 * The invoice product step is run for an Online account and a Desktop account. Both accounts share
 * one QuickBooksAccountConfig that enables every direction. The constructor creates the realm's
 * company folder, saves the Online account and its token, and reloads the account through
 * AccountService. The desktop account is saved through the agent. The helpers change items on the
 * QuickBooks side, run the step with Sync, and follow the header pairs to the linked record on the
 * other side. Each theory runs once with online true and once with false, and Online-only checks
 * stop early for Desktop.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.DataService;
using Newtonsoft.Json.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The invoice product step of a QuickBooks Online account (against the Online stand-in) and of a
    /// QuickBooks Desktop account (against the agent stand-in), run as the sync services run it.
    /// </summary>
    public class ProductSyncTests : IDisposable
    {
        /// <summary>
        /// This one realm id names the company folder, the DataService context and the stored
        /// token. All three must match for the sync to reach the items the tests add.
        /// </summary>
        private const string Realm = "4621";
        /// <summary>
        /// The agent store keeps desktop items under this record kind.
        /// </summary>
        private const string Kind = "invoice-product";

        private readonly TempFolder _temp = new TempFolder();
        private readonly QuickBooksComposition _qb;
        private readonly DataService _books;
        private readonly DesktopAgent _agent;
        /// <summary>
        /// One progress service serves every Sync call in a test. Sync reads it from id 0, so a
        /// failure reported by an earlier call still fails later asserts.
        /// </summary>
        private readonly QuickBooksSyncProgressService _progress = new QuickBooksSyncProgressService();
        private readonly AccountBase _online;
        private readonly AccountBase _desktop;

        public ProductSyncTests()
        {
            _qb = new QuickBooksComposition(new NameValueCollection
            {
                ["DatabaseFile"] = _temp.File("store.db"),
                ["DataFolder"] = _temp.File("data"),
                ["QuickBooksOnlineStoreRoot"] = _temp.File("qbo")
            });
            // This creates the realm's folder under the QuickBooksOnlineStoreRoot set above. Items
            // for this company are kept there.
            Directory.CreateDirectory(_temp.File("qbo/" + Realm));
            _books = new DataService(new ServiceContext(Realm, IntuitServicesType.QuickBooksOnline, null));
            _agent = new DesktopAgent(_temp.File("agent"));
            // All six directions are on, so adds, updates and deletes may flow both ways. The
            // tests rely on server-to-QuickBooks and QuickBooks-to-server moves.
            var all = new AccountSyncConfig
            {
                IsEnabled = true,
                IsSyncAddFromInfoFlo = true, IsSyncUpdateFromInfoFlo = true, IsSyncDeleteFromInfoFlo = true,
                IsSyncAddFromExternal = true, IsSyncUpdateFromExternal = true, IsSyncDeleteFromExternal = true
            };
            var config = new QuickBooksAccountConfig { InvoiceSyncConfig = all };
            _online = new ObjectDao<QuickBooksOnlineAccount>().Save(new QuickBooksOnlineAccount
            {
                OwnerId = Guid.NewGuid(), EmailAddress = "books@example.com", Enabled = true, Config = config
            });
            // The token's Id is the account's Id, which ties it to the account. The token expires
            // an hour ahead, so it is still valid during the test.
            new ObjectDao<QuickBooksOnlineToken>().Save(new QuickBooksOnlineToken
            {
                Id = _online.Id, Realm = Realm, AccessToken = "a", RefreshToken = "r", AccessTokenExpireDateTime = DateTime.UtcNow.AddHours(1)
            });
            // The account is reloaded through AccountService, so the tests use the object as the
            // service builds it. Single works because the database file is new.
            _online = _qb.AccountService.LoadAll().OfType<QuickBooksOnlineAccount>().Single();
            _desktop = _agent.SaveAccount(Guid.NewGuid(), config);
        }

        public void Dispose()
        {
            _agent.Dispose();
            _temp.Dispose();
        }

        /// <summary>
        /// The product step as QuickBooksOnlineSyncService / QuickBooksDesktopSyncService runs it.
        /// </summary>
        private void Sync(bool online)
        {
            AccountBase account = online ? _online : _desktop;
            // The sender header is set to the account owner before the parameters are built and
            // the sync runs.
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);
            QuickBooksSyncParam param = _qb.QuickBooksSyncParamProvider.GetQuickBooksInvoiceProductSyncParam(
                online ? _qb.OnlineInvoiceProductSyncService : _qb.DesktopInvoiceProductSyncService);
            IConfigProvider configProvider = online ? _qb.OnlineConfigProvider : _qb.DesktopConfigProvider;
            // Only the Online path first authorizes the entity service with the config the sync
            // service builds for this account. It then fills the item cache with CacheAll, which
            // must report success. The desktop path reads the agent store directly.
            if (online)
            {
                _qb.OnlineInvoiceProductEntityService.Authorize((QuickBooksOnlineConfig)_qb.QuickBooksEntitySyncService.GetSyncConfig(account, configProvider, param)).Wait();
                Assert.True(_qb.OnlineInvoiceProductEntityService.CacheAll());
            }
            _qb.QuickBooksEntitySyncService.Sync(account, configProvider, param, _progress);
            // Progress is read from id 0, so this check covers every Sync call made so far in the
            // test, not just this one.
            Assert.DoesNotContain(_progress.GetProgressList(0).Item2, p => p.Status == AsyncRequestStatus.Failed || p.Message.Contains("failed"));
        }

        private string AddItem(bool online, string name, decimal price)
        {
            if (online)
            {
                // Items added here are Service items. BooksItem expects NonInventory for items
                // that the sync creates from server products.
                return _books.Add(new Item
                {
                    Name = name, Description = name + " desc", UnitPrice = price, UnitPriceSpecified = true,
                    Type = ItemTypeEnum.Service, TypeSpecified = true, Active = true, ActiveSpecified = true
                }).Id;
            }
            // The desktop item gets a 32-digit hex id ("N" format) and matching CreatedOn and
            // ModifiedOn times in UTC.
            var record = JObject.FromObject(new { Id = Guid.NewGuid().ToString("N"), Name = name, Description = name + " desc", UnitPrice = price });
            record["CreatedOn"] = record["ModifiedOn"] = DateTime.UtcNow;
            // Records hands the function the stored list for the kind. The function appends the
            // record and returns its id, and Records passes that back.
            return _agent.Store.Records(Kind, list => { list.Add(record); return (string)record["Id"]; });
        }

        private void SetItemPrice(bool online, string id, decimal price)
        {
            if (online)
            {
                // The item is read, repriced and written back, so the company's copy changes in
                // place.
                Item item = _books.FindById(new Item { Id = id });
                item.UnitPrice = price;
                _books.Update(item);
                return;
            }
            // The desktop record is repriced and its ModifiedOn moved to now. The assignment's
            // value is returned only because Records takes a function with a result.
            _agent.Store.Records(Kind, list =>
            {
                JObject record = list.Single(r => (string)r["Id"] == id);
                record["UnitPrice"] = price;
                return record["ModifiedOn"] = DateTime.UtcNow;
            });
        }

        private ISyncHeaderIdPairRepositoryService<QuickBooksInvoiceProductHeaderPair> Pairs(bool online) =>
            online ? _qb.OnlineInvoiceProductHeaderPairRepositoryService : _qb.DesktopInvoiceProductHeaderPairRepositoryService;

        /// <summary>
        /// This looks up the pair by QuickBooks id and loads the server product by its server id.
        /// Single throws if the item was never paired or was paired twice.
        /// </summary>
        private InvoiceProduct ServerProduct(bool online, string itemId) =>
            _qb.InvoiceProductService.Get(Pairs(online).LoadAllHeaderPairs().Single(p => p.ExternalId == itemId).InfoFloId);

        /// <summary>
        /// The linked QuickBooks item's name, description, price and (Online) income account.
        /// </summary>
        private (string, string, decimal, string) BooksItem(bool online, Guid productId)
        {
            // This is the reverse lookup, from server product id to QuickBooks id.
            string id = Pairs(online).LoadAllHeaderPairs().Single(p => p.InfoFloId == productId).ExternalId;
            if (online)
            {
                Item item = _books.FindById(new Item { Id = id });
                Assert.Equal(ItemTypeEnum.NonInventory, item.Type);
                // The income account type is read by following the item's IncomeAccountRef. Its
                // enum name, such as "Income", is what the theory data expects.
                return (item.Name, item.Description, item.UnitPrice, _books.FindById(new Account { Id = item.IncomeAccountRef.Value }).AccountType.ToString());
            }
            JObject record = _agent.Store.Records(Kind, list => list.Single(r => (string)r["Id"] == id));
            // Desktop items have no income account here, so null takes that slot, matching the
            // null in the theory data.
            return ((string)record["Name"], (string)record["Description"], (decimal)record["UnitPrice"], null);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QuickBooksItemsArriveAsProducts_PriceChangeFollows_InactiveOnlineItemIsRemoved(bool online)
        {
            string widget = AddItem(online, "Widget", 5m);

            Sync(online);

            // The first sync must create a server product with the item's name, description and
            // price of 5.
            InvoiceProduct product = ServerProduct(online, widget);
            Assert.Equal(("Widget", "Widget desc", 5m), (product.Name, product.Description, product.UnitPrice));

            SetItemPrice(online, widget, 7.5m);
            // After the price moves to 7.5, the second sync must carry the new price to the same
            // paired product.
            Sync(online);

            Assert.Equal(7.5m, ServerProduct(online, widget).UnitPrice);
            // Desktop runs end here, and only the Online run checks deactivation.
            if (!online) return;

            Item item = _books.FindById(new Item { Id = widget });
            // A deactivated item is expected to remove its paired server product on the next sync,
            // so Get then returns null.
            item.Active = false;
            _books.Update(item);
            Sync(online);

            Assert.Null(_qb.InvoiceProductService.Get(product.Id));
        }

        [Theory]
        [InlineData(true, "Income")]
        [InlineData(false, null)]
        public void ServerProductBecomesAQuickBooksItem_ChangeFollows(bool online, string incomeAccount)
        {
            // This product exists only on the server, and the first sync must create a matching
            // QuickBooks item.
            InvoiceProduct gadget = _qb.InvoiceProductService.Save(new InvoiceProduct { Name = "Gadget", Description = "Small", UnitPrice = 12.25m });

            Sync(online);

            Assert.Equal(("Gadget", "Small", 12.25m, incomeAccount), BooksItem(online, gadget.Id));

            gadget.UnitPrice = 13m;
            // ModifiedOn is set to now together with the new price before the update, and the next
            // sync must carry 13 across.
            gadget.ModifiedOn = DateTime.UtcNow;
            _qb.InvoiceProductService.Update(gadget);
            Sync(online);

            // Item3 is the price in the tuple BooksItem returns.
            Assert.Equal(13m, BooksItem(online, gadget.Id).Item3);
        }

        /// <summary>
        /// Both sides key a product by name and price with two decimals ("Widget-5.00"), whatever scale
        /// the price arrives with.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SameNameAndPriceAreLinkedNotDuplicated(bool online)
        {
            // The server price 5.00m has two decimals and the item price 5m has none. Both must
            // still key as "Widget-5.00", so they match.
            InvoiceProduct server = _qb.InvoiceProductService.Save(new InvoiceProduct { Name = "Widget", UnitPrice = 5.00m });
            string item = AddItem(online, "Widget", 5m);

            Sync(online);

            // The item pairs with the existing server product, not with a new one.
            Assert.Equal(server.Id, ServerProduct(online, item).Id);
            Assert.Single(Pairs(online).LoadAllHeaderPairs());
            // LoadAll from DateTime.MinValue covers every product, so Single proves no second
            // product was created.
            Assert.Single(_qb.InvoiceProductService.LoadAll(DateTime.MinValue));
        }
    }
}
