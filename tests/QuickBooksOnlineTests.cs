/*
 * The QuickBooks Online side is tested against a local company store. The tests cover the five
 * entity caches, an access-token refresh served on a loopback port, the connection test, and
 * InitializeTable. The constructor finds a free port, builds the composition with the OAuth token
 * URL on that port, creates the realm's company folder, and opens a DataService to seed records.
 * Caches() yields one tuple per cache, used by two tests. Config builds the per-account config the
 * cache services are authorized with.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.DataService;
using PELDEBEX.ServerCluster.Database;
using QuickBooksOnlineToken = PELDEBEX.ServerCluster.Module.QuickBooksOnlineToken;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using QuickBooksHosts;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class QuickBooksOnlineTests : IDisposable
    {
        private const string Realm = "9130";

        private readonly TempFolder _temp = new TempFolder();
        private readonly int _port;
        private readonly QuickBooksComposition _qb;
        private readonly DataService _company;

        public QuickBooksOnlineTests()
        {
            // Port 0 makes the OS choose a free port. The listener is stopped at once so
            // QuickBooksHostsServer can bind that port later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _qb = new QuickBooksComposition(new NameValueCollection
            {
                ["DatabaseFile"] = _temp.File("store.db"),
                ["DataFolder"] = _temp.File("data"),
                ["QuickBooksOnlineStoreRoot"] = _temp.File("qbo"),
                ["QuickBooksOAuthTokenUrl"] = $"http://127.0.0.1:{_port}/oauth2/v1/tokens/bearer",
                ["QuickBooksOAuthConsumerKey"] = "key",
                ["QuickBooksOAuthConsumerSecret"] = "secret"
            });
            Directory.CreateDirectory(_temp.File("qbo/" + Realm));
            _company = new DataService(new ServiceContext(Realm, IntuitServicesType.QuickBooksOnline, null));
        }

        public void Dispose()
        {
            _temp.Dispose();
        }

        /// <summary>
        /// Built as QuickBooksOnlineConfigProvider builds it from an account and its token.
        /// </summary>
        private static QuickBooksOnlineConfig Config(Guid accountId, DateTime accessTokenExpires) => new QuickBooksOnlineConfig
        {
            UserId = Guid.NewGuid(),
            AccountId = accountId,
            AccountName = "books@example.com",
            ConsumerKey = "key",
            ConsumerKeySecret = "secret",
            ServicesType = "QuickBooksOnline",
            SessionDetails = new QuickBooksSessionDetails
            {
                RealmId = Realm,
                AccessToken = "old-access",
                AccessTokenExpireDateTime = accessTokenExpires,
                RefreshToken = "old-refresh",
                RefreshTokenExpireDateTime = accessTokenExpires.AddDays(100)
            }
        };

        /// <summary>
        /// The five caches: the service, a new record for the company, the cached headers and the cache table.
        /// </summary>
        private IEnumerable<(IQuickBooksCacheService Service, IntuitEntity Record, Func<IEnumerable<SyncHeader<string>>> Headers, string Table)> Caches()
        {
            // Each tuple holds the cache service, a record to add to the company, a function
            // reading every cached header from Constants.MinSyncDate, and the cache table name.
            // The table name is the cached type's name, so the DELETE below can address it.
            yield return (_qb.OnlineContactEntityService, new Customer { DisplayName = "Ann", Active = true, ActiveSpecified = true },
                () => _qb.OnlineContactEntityService.LoadAllHeaders(Constants.MinSyncDate).Result, nameof(QuickBooksCachedContact));
            yield return (_qb.OnlineRealInvoiceEntityService, new Invoice { DocNumber = "1001" },
                () => _qb.OnlineRealInvoiceEntityService.LoadAllHeaders(Constants.MinSyncDate).Result, nameof(QuickBooksCachedInvoice));
            yield return (_qb.OnlineEstimateEntityService, new Estimate { DocNumber = "2001" },
                () => _qb.OnlineEstimateEntityService.LoadAllHeaders(Constants.MinSyncDate).Result, nameof(QuickBooksCachedEstimate));
            // The payment has one line linked to transaction "1".
            yield return (_qb.OnlineInvoicePaymentEntityService, new Payment { Line = [new Line { LinkedTxn = [new LinkedTxn { TxnId = "1" }] }] },
                () => _qb.OnlineInvoicePaymentEntityService.LoadAllHeaders(Constants.MinSyncDate).Result, nameof(QuickBooksCachedInvoicePayment));
            yield return (_qb.OnlineInvoiceProductEntityService, new Item { Name = "Widget", Type = ItemTypeEnum.Service, TypeSpecified = true, Active = true, ActiveSpecified = true },
                () => _qb.OnlineInvoiceProductEntityService.LoadAllHeaders(Constants.MinSyncDate).Result, nameof(QuickBooksCachedInvoiceProduct));
        }

        [Fact]
        public void CacheAllCopiesTheCompanyThenOnlyWhatChanged_InactiveIsCachedAsDeleted()
        {
            // The same record object is added twice, which gives two company records, A and B, per
            // cache. The sleep below waits out the rest of the current second plus 10 ms. For
            // example, at 300 ms past a second it sleeps 710 ms, so the records fall in an earlier
            // second than the first CacheAll.
            var caches = Caches().Select(c => (c.Service, c.Headers, c.Table, A: _company.Add(c.Record), B: _company.Add(c.Record))).ToList();
            // The query sends its time in whole seconds: the records must be older than the second of the first CacheAll.
            Thread.Sleep(1010 - DateTime.UtcNow.Millisecond);

            foreach (var (service, headers, table, a, b) in caches)
            {
                // Each service is authorized with a new account id and a token valid for an hour
                // before CacheAll.
                service.Authorize(Config(Guid.NewGuid(), DateTime.UtcNow.AddHours(1))).Wait();
                Assert.True(service.CacheAll());
                // The first CacheAll copies both records, and neither is marked removed. Both
                // lists are sorted by id before comparing.
                Assert.Equal(new[] { a.Id, b.Id }.OrderBy(id => id).Select(id => (id, false)), headers().OrderBy(h => h.Id).Select(h => (h.Id, h.IsRemoved)));

                // B's cache row goes: a CacheAll that fetched unchanged records would bring it back.
                using (var access = Access.NewAccess("test"))
                {
                    // Only B's row is deleted, and B is not changed again. If the next CacheAll
                    // returned unchanged records, the row would come back.
                    access.CreateCommand($"DELETE FROM {table} WHERE ExternalId = @p0", b.Id).ExecuteNonQuery();
                }
                // Only Customer and Item are made inactive. The other record types are updated
                // unchanged, which still gives them a new LastUpdatedTime.
                if (a is Customer customer) customer.Active = false;
                if (a is Item item) item.Active = false;
                IntuitEntity changed = _company.Update(a);

                Assert.True(service.CacheAll());
                // Only A's header is expected. It is marked removed exactly for the inactive
                // Customer and Item, and its LastUpdate must equal the time the company returned
                // for the update.
                SyncHeader<string> header = Assert.Single(headers());
                Assert.Equal((a.Id, a is Customer || a is Item, (DateTime?)changed.MetaData.LastUpdatedTime), (header.Id, header.IsRemoved, header.LastUpdate));
            }
        }

        [Fact]
        public void ExpiringAccessTokenIsRefreshedStoredAndPutOnTheConfig_UnknownAccountThrows()
        {
            var hosts = new QuickBooksHostsServer(_port, _temp.File("hosts"));
            hosts.Start();
            try
            {
                var accountId = Guid.NewGuid();
                new ObjectDao<QuickBooksOnlineToken>().Save(new QuickBooksOnlineToken { Id = accountId, Realm = Realm, AccessToken = "old-access", RefreshToken = "old-refresh" });
                // The token has one minute left, so it counts as expiring. The assert below
                // requires the refreshed expiry to be more than 30 minutes ahead.
                QuickBooksOnlineConfig config = Config(accountId, DateTime.UtcNow.AddMinutes(1));

                // GetServiceContext refreshes the token through the server started above. It
                // writes the new values onto the config and into the token store.
                _qb.DataServiceProvider.GetServiceContext(config).Wait();

                QuickBooksOnlineToken stored = _qb.TokenService.Get(accountId);
                Assert.NotEqual("old-access", config.SessionDetails.AccessToken);
                // The stored token must hold exactly the values put on the config, with the realm
                // unchanged.
                Assert.Equal((config.SessionDetails.AccessToken, config.SessionDetails.RefreshToken, config.SessionDetails.AccessTokenExpireDateTime, Realm),
                    (stored.AccessToken, stored.RefreshToken, stored.AccessTokenExpireDateTime, stored.Realm));
                Assert.True(config.SessionDetails.AccessTokenExpireDateTime > DateTime.UtcNow.AddMinutes(30));

                var unknown = Guid.NewGuid();
                // No token is stored for this id. GetAwaiter().GetResult() rethrows the
                // ApplicationException itself instead of wrapping it in an AggregateException, so
                // Assert.Throws can match its type.
                var ex = Assert.Throws<ApplicationException>(() => _qb.DataServiceProvider.GetServiceContext(Config(unknown, DateTime.UtcNow)).GetAwaiter().GetResult());
                Assert.Equal($"Cannot find QuickBooks token with account id [{unknown}]", ex.Message);
            }
            finally
            {
                hosts.Stop();
            }
        }

        [Fact]
        public void ConnectionTestSucceedsForAnExistingCompanyOnly()
        {
            // The token's realm has a company folder from the constructor, so the connection test
            // succeeds.
            var token = new QuickBooksOnlineToken { Realm = Realm, AccessToken = "a", RefreshToken = "r", AccessTokenExpireDateTime = DateTime.UtcNow.AddHours(1) };
            Assert.True(_qb.OnlineContactEntityService.TestQuickBooksOnlineSync(token, "key", "secret").Successful);

            // No folder exists for realm "404", so the same call must fail with a "No such
            // company" message.
            token.Realm = "404";
            var result = _qb.OnlineContactEntityService.TestQuickBooksOnlineSync(token, "key", "secret");
            Assert.False(result.Successful);
            Assert.StartsWith("No such company", result.Message);
        }

        [Fact]
        public void InitializeTableEmptiesEveryCache()
        {
            // Caches() is an iterator that builds new records on each pass. ToList makes both
            // loops use the same tuples.
            var caches = Caches().ToList();
            foreach (var cache in caches)
            {
                _company.Add(cache.Record);
                cache.Service.Authorize(Config(Guid.NewGuid(), DateTime.UtcNow.AddHours(1))).Wait();
                // The result of CacheAll is not checked here. Only a non-empty cache matters
                // before the reset.
                cache.Service.CacheAll();
                Assert.NotEmpty(cache.Headers());
            }

            // InitializeTable is called once on the type and must empty all five cache tables.
            QuickBooksInitializer.InitializeTable();

            Assert.All(caches, cache => Assert.Empty(cache.Headers()));
        }
    }
}
