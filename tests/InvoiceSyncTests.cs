/*
 * Checks that invoices, estimates, lines, taxes, discounts, terms and payments travel both ways
 * between the store and QuickBooks Online or QuickBooks Desktop. The constructor builds a fresh
 * store holding one tax, one payment method, a default currency and a default invoice status, and
 * clears the converter's process-wide lists. Tests then create QuickBooks records through the
 * Intuit DataService or through the agent's record lists. SyncOnline and SyncDesktop run the
 * customer and product steps before the invoice step, because invoices are matched to customers
 * and items through the header pairs those steps create. Results are read back through the invoice
 * header pairs and the progress list.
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
using PELDEBEX.ServerCluster.Model;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using QuickBooksHosts;
using Xunit;
using Invoice = Intuit.Ipp.Data.Invoice;
using Estimate = Intuit.Ipp.Data.Estimate;
using Tax = PELDEBEX.ServerCluster.Module.Tax;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The invoice step of a QuickBooks Online and a QuickBooks Desktop account, run as the sync
    /// services run it, for customers linked by the customer step first.
    /// </summary>
    public class InvoiceSyncTests : IDisposable
    {
        /// <summary>
        /// Used both as the realm of the service context and as a folder name under the Online
        /// store root.
        /// </summary>
        private const string Realm = "5210";

        private readonly TempFolder _temp = new TempFolder();
        private readonly QuickBooksComposition _qb;
        /// <summary>
        /// A QuickBooks Online context with a null request validator; the DataService built on it
        /// creates and reads the Online records in these tests.
        /// </summary>
        private readonly ServiceContext _booksContext = new ServiceContext(Realm, IntuitServicesType.QuickBooksOnline, null);
        private readonly DataService _books;
        private readonly QuickBooksSyncProgressService _progress = new QuickBooksSyncProgressService();
        private readonly Guid _ownerId = Guid.NewGuid();
        private readonly Tax _gst;
        private readonly InvoicePaymentMethod _cash;
        /// <summary>
        /// Set only by tests that call StartDesktop, hence the null check in Dispose.
        /// </summary>
        private DesktopAgent _agent;

        public InvoiceSyncTests()
        {
            _qb = new QuickBooksComposition(new NameValueCollection
            {
                ["DatabaseFile"] = _temp.File("store.db"),
                ["DataFolder"] = _temp.File("data"),
                ["QuickBooksOnlineStoreRoot"] = _temp.File("qbo")
            });
            _qb.QuickBooksConfigService.Save(new QuickBooksConfig());
            // The converter keeps these lists for the process: each test starts from its own store.
            foreach (string list in new[] { "QuickBooksTermList", "CurrencyList", "InvoiceStatusList" })
            {
                // Without this a test could see terms, currencies or statuses cached from an
                // earlier test's store.
                CacheManager.Clear("QuickbooksInvoiceConverter_" + list);
            }
            // GST at rate 10 is the tax on server-side invoices: on the taxed Widget line of 2 ×
            // 50 = 100 it gives the Tax of 10 the tests store and assert.
            _gst = new ObjectDao<Tax>().Save(new Tax { Name = "GST", Rate = 10 });
            _cash = new ObjectDao<InvoicePaymentMethod>().Save(new InvoicePaymentMethod { Name = "Cash" });
            new ObjectDao<PELDEBEX.ServerCluster.Property.Currency>().Save(new PELDEBEX.ServerCluster.Property.Currency { Code = "USD", IsDefault = true });
            new ObjectDao<InvoiceStatus>().Save(new InvoiceStatus { IsDefault = true });
            // The realm folder is created under the Online store root before the DataService is
            // used.
            Directory.CreateDirectory(_temp.File("qbo/" + Realm));
            _books = new DataService(_booksContext);
        }

        public void Dispose()
        {
            _agent?.Dispose();
            _temp.Dispose();
        }

        /// <summary>
        /// Every add, update and delete direction enabled, in both directions.
        /// </summary>
        private static AccountSyncConfig All() => new AccountSyncConfig
        {
            IsEnabled = true,
            IsSyncAddFromInfoFlo = true, IsSyncUpdateFromInfoFlo = true, IsSyncDeleteFromInfoFlo = true,
            IsSyncAddFromExternal = true, IsSyncUpdateFromExternal = true, IsSyncDeleteFromExternal = true
        };

        /// <summary>
        /// The same all-directions config serves contacts and invoices.
        /// </summary>
        private static QuickBooksAccountConfig AccountConfig() => new QuickBooksAccountConfig
        {
            ContactSyncConfig = All(), ContactSyncCategories = new AccountSyncCategories(), InvoiceSyncConfig = All()
        };

        private void SaveOnlineAccount()
        {
            // Saves the account, then a token whose Id is the account id, which ties the two
            // together.
            Guid accountId = new ObjectDao<QuickBooksOnlineAccount>().Save(new QuickBooksOnlineAccount
            {
                OwnerId = _ownerId, EmailAddress = "books@example.com", Enabled = true, Config = AccountConfig()
            }).Id;
            // The access token is valid for an hour from now.
            new ObjectDao<QuickBooksOnlineToken>().Save(new QuickBooksOnlineToken
            {
                Id = accountId, Realm = Realm, AccessToken = "a", RefreshToken = "r", AccessTokenExpireDateTime = DateTime.UtcNow.AddHours(1)
            });
        }

        /// <summary>
        /// The customer and product steps (which link them), then the invoice step, of the Online account
        /// as QuickBooksOnlineSyncService runs them (each authorizes and refreshes its caches first).
        /// </summary>
        private void SyncOnline(bool linking = true)
        {
            AccountBase account = _qb.AccountService.LoadAll().OfType<QuickBooksOnlineAccount>().Single();
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);
            // Gets the Online config for the param, authorizes each cache with it and requires
            // CacheAll to succeed before running that step's sync.
            void Step(QuickBooksSyncParam param, params IQuickBooksCacheService[] caches)
            {
                var config = (QuickBooksOnlineConfig)_qb.QuickBooksEntitySyncService.GetSyncConfig(account, _qb.OnlineConfigProvider, param);
                foreach (IQuickBooksCacheService cache in caches)
                {
                    cache.Authorize(config).Wait();
                    Assert.True(cache.CacheAll());
                }
                _qb.QuickBooksEntitySyncService.Sync(account, _qb.OnlineConfigProvider, param, _progress);
            }
            // With linking false the customer and product steps are skipped, so only links from
            // earlier runs exist; the unlinked-customer test depends on this so Bob is never sent.
            if (linking)
            {
                Step(_qb.QuickBooksSyncParamProvider.GetQuickBooksContactSyncParam(_qb.OnlineContactSyncService), _qb.OnlineContactEntityService);
                Step(_qb.QuickBooksSyncParamProvider.GetQuickBooksInvoiceProductSyncParam(_qb.OnlineInvoiceProductSyncService), _qb.OnlineInvoiceProductEntityService);
            }
            // The invoice step fills the payment, invoice and estimate caches before it syncs.
            Step(_qb.QuickBooksSyncParamProvider.GetQuickBooksInvoiceSyncParam(_qb.OnlineInvoiceSyncService),
                _qb.OnlineInvoicePaymentEntityService, _qb.OnlineRealInvoiceEntityService, _qb.OnlineEstimateEntityService);
        }

        /// <summary>
        /// The customer, product and invoice steps of the Desktop account as QuickBooksDesktopSyncService
        /// runs them, against the agent stand-in.
        /// </summary>
        private void SyncDesktop()
        {
            AccountBase account = _qb.AccountService.LoadAll().Single();
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);
            // Customers, then products, then invoices: the invoice step needs the links both
            // earlier steps create.
            _qb.QuickBooksEntitySyncService.Sync(account, _qb.DesktopConfigProvider, _qb.QuickBooksSyncParamProvider.GetQuickBooksContactSyncParam(_qb.DesktopContactSyncService), _progress);
            _qb.QuickBooksEntitySyncService.Sync(account, _qb.DesktopConfigProvider, _qb.QuickBooksSyncParamProvider.GetQuickBooksInvoiceProductSyncParam(_qb.DesktopInvoiceProductSyncService), _progress);
            _qb.QuickBooksEntitySyncService.Sync(account, _qb.DesktopConfigProvider, _qb.QuickBooksSyncParamProvider.GetQuickBooksInvoiceSyncParam(_qb.DesktopInvoiceSyncService), _progress);
        }

        /// <summary>
        /// A Desktop account on the agent, which holds the customer Ann (C1), the items Widget and Setup
        /// and the tax code GST.
        /// </summary>
        private void StartDesktop()
        {
            _agent = new DesktopAgent(_temp.File("agent"));
            _agent.SaveAccount(_ownerId, AccountConfig());
            DateTime now = DateTime.UtcNow;
            // C1 is the agent id the Desktop tests expect as the linked contact.
            _agent.Store.Records("Customer", list => { list.Add(JObject.FromObject(new { Id = "C1", FirstName = "Ann", LastName = "Lee", FullName = "Ann Lee", CreatedOn = now, ModifiedOn = now })); return 0; });
            _agent.Store.Records("invoice-product", list => { list.Add(JObject.FromObject(new { Id = "W", Name = "Widget", UnitPrice = 50, CreatedOn = now, ModifiedOn = now })); list.Add(JObject.FromObject(new { Id = "S", Name = "Setup", UnitPrice = 100, CreatedOn = now, ModifiedOn = now })); return 0; });
            // Tax code T1 named GST; outgoing lines taxed with the store's GST are expected to
            // carry T1.
            _agent.Store.Records(InvoiceRoutes.TaxCodes, list => { list.Add(JObject.FromObject(new QuickBooksSaleTaxCodeAgent { Id = "T1", SaleTaxCode = "GST", IsActive = true })); return 0; });
        }

        /// <summary>
        /// The one invoice record on the agent with this id.
        /// </summary>
        private JObject AgentInvoice(string id) => _agent.Store.Records(InvoiceRoutes.Invoices, list => list.Single(r => (string)r["Id"] == id));

        private IList<AsyncRequestProgress> Progress() => _progress.GetProgressList(0).Item2;

        /// <summary>
        /// A reference by id only; SalesLine also sets the item name.
        /// </summary>
        private static ReferenceType Ref(IntuitEntity entity) => new ReferenceType { Value = entity.Id };

        /// <summary>
        /// Amount is quantity times price, e.g. 2 × 50 = 100 for Widget; the unit price sits in
        /// AnyIntuitObject with ItemElementName marking it as UnitPrice, and a tax code reference
        /// is set only when one is given.
        /// </summary>
        private static Line SalesLine(string id, Item item, decimal quantity, decimal price, TaxCode taxCode = null) => new Line
        {
            Id = id, Amount = quantity * price, AmountSpecified = true,
            DetailType = LineDetailTypeEnum.SalesItemLineDetail, DetailTypeSpecified = true,
            AnyIntuitObject = new SalesItemLineDetail
            {
                ItemRef = new ReferenceType { Value = item.Id, name = item.Name }, Qty = quantity, QtySpecified = true,
                AnyIntuitObject = price, ItemElementName = ItemChoiceType.UnitPrice, TaxCodeRef = taxCode == null ? null : Ref(taxCode)
            }
        };

        private Item AddItem(string name) => _books.Add(new Item { Name = name, Type = ItemTypeEnum.Service, TypeSpecified = true, Active = true, ActiveSpecified = true });

        private Customer AddCustomer(string given, string family) => _books.Add(new Customer
        {
            GivenName = given, FamilyName = family, DisplayName = given + " " + family, Active = true, ActiveSpecified = true
        });

        /// <summary>
        /// Finds the one header pair with this external id and loads its store invoice; Single
        /// fails the test unless exactly one pair matches.
        /// </summary>
        private InvoiceBase ServerInvoice(string externalId)
        {
            return _qb.InvoiceBaseService.Get(new ObjectDao<QuickBooksInvoiceHeaderPair>().GetQuery().Single(p => p.ExternalId == externalId).InfoFloId);
        }

        /// <summary>
        /// The reverse lookup: from a store invoice id to its QuickBooks id.
        /// </summary>
        private string ExternalId(Guid infoFloId)
        {
            return new ObjectDao<QuickBooksInvoiceHeaderPair>().GetQuery().Single(p => p.InfoFloId == infoFloId).ExternalId;
        }

        /// <summary>
        /// Each item as name, quantity, unit price and the name of its single tax, or null when
        /// untaxed.
        /// </summary>
        private static object Items(InvoiceBase invoice) => invoice.Items.Select(i => (i.Name, i.Quantity, i.UnitPrice, i.Taxes?.Single().Tax.Name)).ToList();

        [Fact]
        public void OnlineInvoiceWithDiscountTermAndPaymentArrives_EstimateToo_ChangesFollow()
        {
            SaveOnlineAccount();
            Customer ann = AddCustomer("Ann", "Lee");
            Item widget = AddItem("Widget"), setup = AddItem("Setup");
            TaxCode gst = _books.Add(new TaxCode { Name = "GST", Active = true });
            // A term with 30 due days; the asserted due date is thirty days after the transaction
            // date.
            Term net30 = _books.Add(new Term { Name = "Net 30", AnyIntuitObjects = new object[] { 30 } });
            PaymentMethod cash = _books.Add(new PaymentMethod { Name = "Cash" });
            // Amounts: lines total 2 × 50 + 100 = 200, the 10 percent discount takes 20, and the
            // 10 of tax on the taxed Widget line brings TotalAmt to 190.
            Invoice invoice = _books.Add(new Invoice
            {
                DocNumber = "1001", TxnDate = new DateTime(2024, 5, 1), TxnDateSpecified = true, CustomerRef = Ref(ann), SalesTermRef = Ref(net30),
                CurrencyRef = new ReferenceType { Value = "USD" }, TotalAmt = 190, TotalAmtSpecified = true,
                GlobalTaxCalculation = GlobalTaxCalculationEnum.TaxExcluded, GlobalTaxCalculationSpecified = true,
                Line = new[]
                {
                    SalesLine("1", widget, 2, 50, gst), SalesLine("2", setup, 1, 100),
                    new Line
                    {
                        Amount = 20, AmountSpecified = true, DetailType = LineDetailTypeEnum.DiscountLineDetail, DetailTypeSpecified = true,
                        AnyIntuitObject = new DiscountLineDetail { PercentBased = true, PercentBasedSpecified = true, DiscountPercent = 10, DiscountPercentSpecified = true }
                    }
                }
            });
            // A payment of 50 linked to the invoice through LinkedTxn; it is expected as the
            // single Cash payment of the store invoice.
            _books.Add(new Payment
            {
                TxnDate = new DateTime(2024, 5, 3), TxnDateSpecified = true, CustomerRef = Ref(ann), PaymentMethodRef = Ref(cash), TotalAmt = 50, TotalAmtSpecified = true,
                Line = new[] { new Line { Amount = 50, AmountSpecified = true, LinkedTxn = new[] { new LinkedTxn { TxnId = invoice.Id, TxnType = "Invoice" } } } }
            });
            // Expected to arrive as an Estimate, with ExpirationDate becoming its DueDate.
            Estimate estimate = _books.Add(new Estimate
            {
                DocNumber = "E-7", TxnDate = new DateTime(2024, 5, 2), TxnDateSpecified = true, ExpirationDate = new DateTime(2024, 6, 2), ExpirationDateSpecified = true,
                CustomerRef = Ref(ann), Line = new[] { SalesLine("1", widget, 1, 50) }
            });

            SyncOnline();

            InvoiceBase server = ServerInvoice(invoice.Id);
            Assert.IsType<PELDEBEX.ServerCluster.Module.Invoice>(server);
            Assert.Equal(("1001", "Ann", new DateTime(2024, 5, 31)), (server.InvoiceNumber, server.FirstName, server.DueDate));
            // The store contact that the customer step linked to Ann.
            Assert.Equal(_qb.OnlineContactHeaderPairRepositoryService.GetInfoFloId(ann.Id, AccountType.QuickBooksOnline), server.ContactId);
            // Setup has no tax code, so its tax name is null.
            Assert.Equal(new[] { ("Widget", 2m, 50m, "GST"), ("Setup", 1m, 100m, (string)null) }, Items(server));
            Assert.Equal((InvoiceDiscountType.Percentage, 10m), (server.Discount.Type, server.Discount.Value));
            Assert.Equal(("Net 30", 30, "USD"), (server.Term.Name, server.Term.DueDay, server.Currency.Code));
            Assert.Equal((50m, "Cash"), (server.Payments.Single().Amount, server.Payments.Single().PaymentMethod.Name));
            Assert.Equal((200m, 10m, 190m), (server.SubTotal, server.Tax, server.Total));
            InvoiceBase serverEstimate = ServerInvoice(estimate.Id);
            Assert.IsType<PELDEBEX.ServerCluster.Module.Estimate>(serverEstimate);
            Assert.Equal(("E-7", new DateTime(2024, 6, 2)), (serverEstimate.InvoiceNumber, serverEstimate.DueDate));

            // Replaces the first line with quantity 3 and updates it in QuickBooks; the next sync
            // is expected to update the same store invoice.
            invoice.Line[0] = SalesLine("1", widget, 3, 50, gst);
            _books.Update(invoice);
            SyncOnline();

            Assert.Equal(3m, ServerInvoice(invoice.Id).Items[0].Quantity);
            Assert.DoesNotContain(Progress(), p => p.Message.Contains("failed"));
        }

        /// <summary>
        /// Taxes is null for an untaxed item rather than an empty list.
        /// </summary>
        private static InvoiceItem Item(string name, decimal quantity, decimal price, Tax tax = null) => new InvoiceItem
        {
            Name = name, Quantity = quantity, UnitPrice = price, Taxes = tax == null ? null : new List<InvoiceItemTax> { new InvoiceItemTax { Tax = tax } }
        };

        /// <summary>
        /// With no items given it uses Widget 2 × 50 with GST and Setup 1 × 100; the totals 200, 10
        /// and 190, the 10 percent discount, Net 30 and one Cash payment of 50 match the Online
        /// arrival case.
        /// </summary>
        private PELDEBEX.ServerCluster.Module.Invoice SaveServerInvoice(string number, Guid contactId, params InvoiceItem[] items) => (PELDEBEX.ServerCluster.Module.Invoice)_qb.InvoiceBaseService.Save(
            new PELDEBEX.ServerCluster.Module.Invoice
            {
                OwnerId = _ownerId, InvoiceNumber = number, ContactId = contactId, Date = new DateTime(2024, 5, 1), DueDate = new DateTime(2024, 5, 31),
                Items = items.Length > 0 ? items : new[] { Item("Widget", 2, 50, _gst), Item("Setup", 1, 100) },
                Discount = new InvoiceDiscount { Type = InvoiceDiscountType.Percentage, Value = 10 },
                Term = new InvoiceTerm { Name = "Net 30", DueDay = 30 },
                Payments = { new InvoicePayment { Amount = 50, Date = new DateTime(2024, 5, 3), PaymentMethod = _cash } },
                SubTotal = 200, Tax = 10, Total = 190
            });

        [Fact]
        public void ServerInvoiceIsAddedToQuickBooksOnlineWithLinesTaxDiscountTermAndPayment_ChangesFollow()
        {
            SaveOnlineAccount();
            Customer ann = AddCustomer("Ann", "Lee");
            Item widget = AddItem("Widget"), setup = AddItem("Setup");
            // Exempt is created first; the untaxed Setup line is expected to go out with Exempt's
            // id.
            TaxCode exempt = _books.Add(new TaxCode { Name = "Exempt", Active = true });
            TaxCode gst = _books.Add(new TaxCode { Name = "GST", Active = true });
            // This term has no due days and is expected to be matched by name.
            Term net30 = _books.Add(new Term { Name = "Net 30" });
            PaymentMethod cash = _books.Add(new PaymentMethod { Name = "Cash" });
            // The first sync links Ann and the items, so her store contact id exists for the
            // invoice below.
            SyncOnline();
            var invoice = SaveServerInvoice("S-1", _qb.OnlineContactHeaderPairRepositoryService.GetInfoFloId(ann.Id, AccountType.QuickBooksOnline));

            SyncOnline();

            Invoice books = _books.FindById(new Invoice { Id = ExternalId(invoice.Id) });
            Assert.Equal(("S-1", ann.Id, net30.Id), (books.DocNumber, books.CustomerRef.Value, books.SalesTermRef.Value));
            var lines = books.Line.Select(l => l.AnyIntuitObject).OfType<SalesItemLineDetail>().Select(d => (d.ItemRef.Value, d.Qty, d.AnyIntuitObject, d.TaxCodeRef.Value));
            // The unit price is compared boxed because the detail holds it in AnyIntuitObject,
            // which is typed object.
            Assert.Equal(new[] { (widget.Id, 2m, (object)50m, gst.Id), (setup.Id, 1m, 100m, exempt.Id) }, lines);
            var discount = books.Line.Single(l => l.DetailType == LineDetailTypeEnum.DiscountLineDetail);
            // Percent based at 10 percent, with an amount of 20, i.e. 10 percent of the 200 line
            // total.
            Assert.Equal((true, 10m, 20m), (((DiscountLineDetail)discount.AnyIntuitObject).PercentBased, ((DiscountLineDetail)discount.AnyIntuitObject).DiscountPercent, discount.Amount));
            // Single: exactly one payment is expected in QuickBooks Online.
            Payment payment = new Intuit.Ipp.QueryFilter.QueryService<Payment>(_booksContext).ExecuteIdsQuery("SELECT * FROM Payment").Single();
            Assert.Equal((books.Id, cash.Id, 50m), (payment.Line[0].LinkedTxn[0].TxnId, payment.PaymentMethodRef.Value, payment.TotalAmt));

            invoice.Items[0].Quantity = 3;
            // ModifiedOn is moved to now so the change counts as an update.
            invoice.ModifiedOn = DateTime.UtcNow;
            _qb.InvoiceBaseService.Update(invoice);
            SyncOnline();

            Assert.Equal(3m, ((SalesItemLineDetail)_books.FindById(books).Line[0].AnyIntuitObject).Qty);
            Assert.DoesNotContain(Progress(), p => p.Message.Contains("failed"));
        }

        [Fact]
        public void InvoiceOfUnlinkedCustomerIsNotSynced_TheOthersAre()
        {
            SaveOnlineAccount();
            Customer ann = AddCustomer("Ann", "Lee");
            AddItem("Widget");
            AddItem("Setup");
            _books.Add(new TaxCode { Name = "GST", Active = true });
            _books.Add(new PaymentMethod { Name = "Cash" });
            SyncOnline();
            // Bob is saved after the linking sync and is never linked to a QuickBooks customer.
            var bob = _qb.ContactService.Save(new PELDEBEX.ServerCluster.Client.ContactLong { Contact = new PELDEBEX.ServerCluster.Entity.Contact { FirstName = "Bob", LastName = "Stone", OwnerId = _ownerId } }, false);
            var unlinked = SaveServerInvoice("S-1", bob.Id);
            var linked = SaveServerInvoice("S-2", _qb.OnlineContactHeaderPairRepositoryService.GetInfoFloId(ann.Id, AccountType.QuickBooksOnline));

            // Skipping the customer step means Bob is not sent, so his invoice has no customer to
            // refer to.
            SyncOnline(linking: false);

            // No header pair with an external id exists for the unlinked invoice.
            Assert.Empty(new ObjectDao<QuickBooksInvoiceHeaderPair>().GetQuery().Where(p => p.InfoFloId == unlinked.Id && p.ExternalId != null));
            Assert.Equal("S-2", _books.FindById(new Invoice { Id = ExternalId(linked.Id) }).DocNumber);
            // Exactly one failure message; the linked invoice still goes through.
            Assert.Single(Progress(), p => p.Message.Contains("failed"));
        }

        [Fact]
        public void DesktopInvoiceWithDiscountTermAndPaymentArrives_ChangesFollow()
        {
            StartDesktop();
            DateTime now = DateTime.UtcNow;
            // The discount line has a price of -10 and LineType Discount; Total is 200 on the
            // agent side.
            var record = JObject.FromObject(new QuickBooksInvoiceAgent
            {
                Id = "I1", InvoiceType = PELDEBEX.ServerCluster.Sync.QuickBooks.InvoiceType.Invoice, CreatedOn = now, ModifiedOn = now,
                Date = new DateTime(2024, 5, 1), ContactId = "C1", Name = "Ann Lee", InvoiceNumber = "D-1", TermName = "Net 15", TermDueDay = 15, Total = 200,
                Line = new List<QuickBooksLineAgent>
                {
                    new QuickBooksLineAgent { Id = "1", Name = "Widget", Quantity = 2, Price = 50, TaxCodeName = "GST" },
                    new QuickBooksLineAgent { Id = "2", Name = "Setup", Quantity = 1, Price = 100 },
                    new QuickBooksLineAgent { Id = "3", Name = "Discount", Price = -10, LineType = LineType.Discount }
                },
                Payments = new List<QuickBooksPaymentAgent> { new QuickBooksPaymentAgent { Id = "P1", PaymentMethodName = "Cash", CustomerId = "C1", InvoiceId = "I1", Amount = 50, Date = new DateTime(2024, 5, 3) } }
            });
            _agent.Store.Records(InvoiceRoutes.Invoices, list => { list.Add(record); return 0; });

            SyncDesktop();

            InvoiceBase server = ServerInvoice("I1");
            Assert.Equal(("D-1", "Ann", _qb.DesktopContactHeaderPairRepositoryService.GetInfoFloId("C1", AccountType.QuickBooksDesktop)), (server.InvoiceNumber, server.FirstName, server.ContactId));
            // The discount is expected as an item with quantity 1, unit price -10 and no tax.
            Assert.Equal(new[] { ("Widget", 2m, 50m, "GST"), ("Setup", 1m, 100m, (string)null), ("Discount", 1m, -10m, null) }, Items(server));
            // The due date is the invoice date plus the 15 due days.
            Assert.Equal(("Net 15", 15, new DateTime(2024, 5, 16)), (server.Term.Name, server.Term.DueDay, server.DueDate));
            Assert.Equal((50m, "Cash"), (server.Payments.Single().Amount, server.Payments.Single().PaymentMethod.Name));
            // Tax 10 matches the store's GST rate of 10 on the taxed 2 × 50 Widget line, while
            // Total keeps the agent's 200.
            Assert.Equal((200m, 10m, 200m), (server.SubTotal, server.Tax, server.Total));

            // Sets quantity 3 and moves ModifiedOn to now; the callback returns the assigned value
            // as its result.
            _agent.Store.Records(InvoiceRoutes.Invoices, list => { list[0]["Line"][0]["Quantity"] = 3; return list[0]["ModifiedOn"] = DateTime.UtcNow; });
            SyncDesktop();

            Assert.Equal(3m, ServerInvoice("I1").Items[0].Quantity);
            Assert.DoesNotContain(Progress(), p => p.Message.Contains("failed"));
        }

        [Fact]
        public void ServerInvoiceIsAddedToQuickBooksDesktopWithLinesTaxDiscountAndPayment_ChangesFollow()
        {
            StartDesktop();
            // Links C1 and the items before the invoice below refers to them.
            SyncDesktop();
            var invoice = SaveServerInvoice("S-1", _qb.DesktopContactHeaderPairRepositoryService.GetInfoFloId("C1", AccountType.QuickBooksDesktop),
                Item("Widget", 2, 50, _gst), Item("Setup", 1, 100), Item("Discount", 1, -10, _gst));

            SyncDesktop();

            JObject agent = AgentInvoice(ExternalId(invoice.Id));
            Assert.Equal(("S-1", "C1"), ((string)agent["InvoiceNumber"], (string)agent["ContactId"]));
            // GST goes out as T1; the discount saved with quantity 1 is expected with quantity 0
            // and LineType 1, and keeps its T1 tax code.
            Assert.Equal(new[] { ("Widget", 2m, 50m, "T1", 0), ("Setup", 1m, 100m, (string)null, 0), ("Discount", 0m, -10m, "T1", 1) },
                agent["Line"].Select(l => ((string)l["Name"], (decimal)l["Quantity"], (decimal)l["Price"], (string)l["TaxCodeId"], (int)l["LineType"])));
            JToken payment = agent["Payments"].Single();
            Assert.Equal((50m, "Cash", (string)agent["Id"]), ((decimal)payment["Amount"], (string)payment["PaymentMethodName"], (string)payment["InvoiceId"]));

            invoice.Items[0].Quantity = 3;
            invoice.ModifiedOn = DateTime.UtcNow;
            _qb.InvoiceBaseService.Update(invoice);
            SyncDesktop();

            Assert.Equal(3m, (decimal)AgentInvoice(ExternalId(invoice.Id))["Line"][0]["Quantity"]);
            // Updating the invoice does not add a second payment.
            Assert.Single(AgentInvoice(ExternalId(invoice.Id))["Payments"]);

            // An untaxed first line, and an untaxed discount after a taxed line.
            var mixed = SaveServerInvoice("S-2", invoice.ContactId, Item("Setup", 1, 100), Item("Widget", 2, 50, _gst), Item("Discount", 1, -10));
            SyncDesktop();

            // Untaxed Setup and the untaxed discount carry no tax code, and Widget carries T1
            // between them.
            Assert.Equal(new[] { ("Setup", (string)null, 0), ("Widget", "T1", 0), ("Discount", null, 1) },
                AgentInvoice(ExternalId(mixed.Id))["Line"].Select(l => ((string)l["Name"], (string)l["TaxCodeId"], (int)l["LineType"])));
            Assert.DoesNotContain(Progress(), p => p.Message.Contains("failed"));
        }
    }
}
