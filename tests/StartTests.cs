/*
 * The tests drive the composition's monitor, control service and the Online and Desktop whole
 * syncs. Log text is caught through a logger provider installed on AppLogger.Factory in the
 * constructor. Licence refusals and the monitor's stop message are checked as log lines. The
 * monitor's private thread, check-time dictionary and RunOnce are reached by reflection. Dispose
 * stops the monitor before restoring the old logger factory, then disposes the agent and the temp
 * folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.DataService;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Model;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;
using Invoice = Intuit.Ipp.Data.Invoice;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The monitor, the control service and both whole syncs as the composition joins them, with the
    /// log lines caught.
    /// </summary>
    public class StartTests : IDisposable
    {
        private const string Realm = "7310";
        /// <summary>
        /// The log line is compared whole, so this text must match the logged message exactly.
        /// </summary>
        private const string OnlineRefusal = "QB Online License Doesn't Match";
        /// <summary>
        /// These are the progress messages that mark each step. Steps filters progress down to them
        /// in report order.
        /// </summary>
        private static readonly string[] StepNames = { "Sync Contacts", "Sync InvoiceProducts", "Sync Invoices", "Sync Projects" };

        private readonly TempFolder _temp = new TempFolder();
        private readonly QuickBooksComposition _qb;
        /// <summary>
        /// The factory is read when the field is set, before the constructor replaces it, so
        /// Dispose can put it back.
        /// </summary>
        private readonly ILoggerFactory _oldFactory = AppLogger.Factory;
        private readonly LogLines _log = new LogLines();
        private readonly Guid _ownerId = Guid.NewGuid();
        /// <summary>
        /// Only the desktop test creates an agent, which is why Dispose uses a null check.
        /// </summary>
        private DesktopAgent _agent;

        public StartTests()
        {
            _qb = new QuickBooksComposition(new NameValueCollection
            {
                ["DatabaseFile"] = _temp.File("store.db"),
                ["DataFolder"] = _temp.File("data"),
                ["QuickBooksOnlineStoreRoot"] = _temp.File("qbo")
            });
            _qb.QuickBooksConfigService.Save(new QuickBooksConfig());
            // Every logger created after this point writes into _log.
            AppLogger.Factory = new LoggerFactory(new[] { _log });
        }

        public void Dispose()
        {
            _qb.Monitor.Stop();
            AppLogger.Factory = _oldFactory;
            _agent?.Dispose();
            _temp.Dispose();
        }

        /// <summary>
        /// One object serves as both provider and logger, so every category writes to the same
        /// queue. The queue is concurrent because the monitor logs from its own thread. Only the
        /// formatter's text is kept, and all levels are enabled.
        /// </summary>
        private sealed class LogLines : ILoggerProvider, ILogger
        {
            public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
            public ILogger CreateLogger(string categoryName) => this;
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => Lines.Enqueue(formatter(state, exception));
            public void Dispose() { }
        }

        /// <summary>
        /// This adapts a delegate to IProgress, so a test can act on each report as it is made.
        /// </summary>
        private sealed class Reporter(Action<AsyncRequestProgress> report) : IProgress<AsyncRequestProgress>
        {
            public void Report(AsyncRequestProgress value) => report(value);
        }

        /// <summary>
        /// Only IsEnabled depends on the argument. Every direction flag is on either way.
        /// </summary>
        private static AccountSyncConfig All(bool on) => new AccountSyncConfig
        {
            IsEnabled = on,
            IsSyncAddFromInfoFlo = true, IsSyncUpdateFromInfoFlo = true, IsSyncDeleteFromInfoFlo = true,
            IsSyncAddFromExternal = true, IsSyncUpdateFromExternal = true, IsSyncDeleteFromExternal = true
        };

        /// <summary>
        /// Passing invoices as false switches the invoice step off, and the desktop test relies on
        /// that.
        /// </summary>
        private static QuickBooksAccountConfig Config(bool invoices = true) => new QuickBooksAccountConfig
        {
            ContactSyncConfig = All(true), ContactSyncCategories = new AccountSyncCategories(), InvoiceSyncConfig = All(invoices), ProjectSyncConfig = All(true)
        };

        /// <summary>
        /// This saves an Online account for the test owner with a 60-second check interval and a
        /// token valid for an hour. It creates the realm's folder and reloads the account through
        /// AccountService. Single fails if a second Online account exists.
        /// </summary>
        private QuickBooksOnlineAccount SaveOnline(bool enabled = true, bool autoSync = true)
        {
            var account = new ObjectDao<QuickBooksOnlineAccount>().Save(new QuickBooksOnlineAccount
            {
                OwnerId = _ownerId, EmailAddress = "books@example.com", Enabled = enabled, AutoSync = autoSync, CheckIntervalBySeconds = 60, Config = Config()
            });
            new ObjectDao<QuickBooksOnlineToken>().Save(new QuickBooksOnlineToken
            {
                Id = account.Id, Realm = Realm, AccessToken = "a", RefreshToken = "r", AccessTokenExpireDateTime = DateTime.UtcNow.AddHours(1)
            });
            Directory.CreateDirectory(_temp.File("qbo/" + Realm));
            return _qb.AccountService.LoadAll().OfType<QuickBooksOnlineAccount>().Single();
        }

        /// <summary>
        /// GetField returns null for a wrong name, which ends in a NullReferenceException here.
        /// </summary>
        private object MonitorField(string name) => typeof(QuickBooksSyncMonitor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_qb.Monitor);

        private static IEnumerable<string> Steps(IEnumerable<AsyncRequestProgress> progress) => progress.Select(p => p.Message).Where(StepNames.Contains);

        [Fact]
        public void MonitorPassIsRefusedByTheLicenceAndSyncsNothing_StopEndsTheThread()
        {
            SaveOnline();

            _qb.Monitor.Start();

            // This waits up to ten seconds for the monitor's thread to log the licence refusal.
            Assert.True(SpinWait.SpinUntil(() => _log.Lines.Contains(OnlineRefusal), 10000));
            // A refused pass runs no sync, so the control service has no progress to report.
            Assert.Empty(_qb.ControlService.GetProgressList(0).Item2);
            _qb.ControlService.Cancel(); // no sync runs: nothing to cancel
            _qb.Monitor.Stop();
            // Once Stop returns, the worker thread must already have ended.
            Assert.False(((Thread)MonitorField("m_workerThread")).IsAlive);
            Assert.Contains("Sync monitor is stopped.", _log.Lines);
        }

        /// <summary>
        /// One pass of the monitor (its private RunOnce, run here instead of on its thread) for the
        /// accounts set up as named.
        /// </summary>
        [Theory]
        [InlineData("disabled", null)]
        [InlineData("manual", null)]
        [InlineData("manual forced", OnlineRefusal)]
        [InlineData("checked", null)]
        [InlineData("online desktop", OnlineRefusal)]
        [InlineData("desktop", "QB License Doesn't Match")]
        public void PassAsksTheLicenceOnlyForAnEnabledAccountDueForSync_OnlineFirst(string setup, string refusal)
        {
            // Setups: "disabled" saves an Online account that is not enabled, and "manual" turns
            // AutoSync off. "manual forced" also calls ForceSync. "checked" records a recent check
            // time, and the names ending in "desktop" add a desktop account. Only "manual forced",
            // "online desktop" and "desktop" expect a refusal. For "online desktop", only the
            // Online refusal is expected.
            if (setup != "desktop")
            {
                // The account is enabled unless the setup is "disabled", and AutoSync is off for
                // the setups named "manual".
                Guid id = SaveOnline(setup != "disabled", !setup.StartsWith("manual")).Id;
                // The refusing licence never lets a pass record a check time: set one as a finished sync does.
                if (setup == "checked") ((IDictionary<Guid, DateTime>)MonitorField("m_lastAccountCheckTime"))[id] = DateTime.UtcNow;
            }
            if (setup.EndsWith("desktop"))
            {
                // The desktop account is saved straight through the DAO with no agent. The pass
                // only needs it to reach the licence check.
                new ObjectDao<QuickBooksDesktopAccount>().Save(new QuickBooksDesktopAccount { OwnerId = _ownerId, Enabled = true, AutoSync = true, Config = Config() });
            }
            if (setup.EndsWith("forced")) _qb.ControlService.ForceSync();

            // RunOnce runs synchronously on the test thread. An exception inside it would arrive
            // wrapped in a TargetInvocationException.
            typeof(QuickBooksSyncMonitor).GetMethod("RunOnce", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_qb.Monitor, null);

            // Only lines containing "License" are compared. A null refusal means the pass must log
            // none.
            Assert.Equal(refusal == null ? new string[0] : new[] { refusal }, _log.Lines.Where(l => l.Contains("License")));
        }

        [Fact]
        public void OnlineSyncRunsCustomersProductsAndInvoicesInOrder()
        {
            QuickBooksOnlineAccount account = SaveOnline();
            var books = new DataService(new ServiceContext(Realm, IntuitServicesType.QuickBooksOnline, null));
            Customer ann = books.Add(new Customer { GivenName = "Ann", FamilyName = "Lee", DisplayName = "Ann Lee", Active = true, ActiveSpecified = true });
            Item widget = books.Add(new Item { Name = "Widget", UnitPrice = 50, UnitPriceSpecified = true, Type = ItemTypeEnum.Service, TypeSpecified = true, Active = true, ActiveSpecified = true });
            // The invoice refers to the customer and item added above, so the sync must pair both
            // before the invoice can point at them.
            Invoice invoice = books.Add(new Invoice
            {
                DocNumber = "1001", TxnDate = new DateTime(2024, 5, 1), TxnDateSpecified = true, CustomerRef = new ReferenceType { Value = ann.Id },
                Line = new[]
                {
                    new Line
                    {
                        Id = "1", Amount = 50, AmountSpecified = true, DetailType = LineDetailTypeEnum.SalesItemLineDetail, DetailTypeSpecified = true,
                        AnyIntuitObject = new SalesItemLineDetail
                        {
                            ItemRef = new ReferenceType { Value = widget.Id, name = widget.Name }, Qty = 1, QtySpecified = true,
                            AnyIntuitObject = 50m, ItemElementName = ItemChoiceType.UnitPrice
                        }
                    }
                }
            });
            var progress = new QuickBooksSyncProgressService();

            _qb.OnlineSyncService.Sync(account, progress, CancellationToken.None);

            IList<AsyncRequestProgress> entries = progress.GetProgressList(0).Item2;
            // The Online sync reports the first three steps in order and has no project step.
            Assert.Equal(StepNames.Take(3), Steps(entries));
            Assert.DoesNotContain(entries, p => p.Status == AsyncRequestStatus.Failed || p.Message.Contains("failed"));
            Guid contactId = _qb.OnlineContactHeaderPairRepositoryService.GetInfoFloId(ann.Id, AccountType.QuickBooksOnline);
            Assert.Equal("Lee", _qb.ContactService.Get(contactId).Contact.LastName);
            Assert.Contains(new ObjectDao<InvoiceProduct>().GetQuery(), p => p.Name == "Widget");
            // The invoice's pair leads to the server invoice. That invoice must carry the
            // QuickBooks number and the contact made from Ann.
            InvoiceBase server = _qb.InvoiceBaseService.Get(new ObjectDao<QuickBooksInvoiceHeaderPair>().GetQuery().Single(p => p.ExternalId == invoice.Id).InfoFloId);
            Assert.Equal(("1001", contactId), (server.InvoiceNumber, server.ContactId));
        }

        [Fact]
        public void DesktopSyncRunsCustomersThenProjects_StepsSwitchedOffAreSkipped()
        {
            _agent = new DesktopAgent(_temp.File("agent"));
            QuickBooksDesktopAccount account = _agent.SaveAccount(_ownerId, Config(invoices: false));
            // Bob is saved on the server only and becomes the project's member, so the contact
            // step must send him to QuickBooks first.
            Guid bob = _qb.ContactService.Save(new ContactLong { Contact = new PELDEBEX.ServerCluster.Entity.Contact { FirstName = "Bob", LastName = "Stone", OwnerId = _ownerId } }, false).Id;
            Guid roof = _qb.ProjectService.Save(new ProjectLong
            {
                Project = new PELDEBEX.ServerCluster.Entity.Project { Name = "Roof", TicketId = "P-7", OwnerId = _ownerId },
                MemberEntities = new List<Entity> { new Entity(EntityType.Contact, bob) }
            }, true, false).Id;
            var progress = new QuickBooksSyncProgressService();

            _qb.DesktopSyncService.Sync(account, progress, CancellationToken.None);

            IList<AsyncRequestProgress> entries = progress.GetProgressList(0).Item2;
            // With invoices off, both the product and invoice steps are left out, so only contacts
            // and projects report.
            Assert.Equal(new[] { "Sync Contacts", "Sync Projects" }, Steps(entries));
            Assert.DoesNotContain(entries, p => p.Status == AsyncRequestStatus.Failed || p.Message.Contains("failed"));
            // The customer step has added Bob to QuickBooks, so the project step finds him as the job's customer.
            string jobId = _qb.DesktopJobHeaderPairRepositoryService.GetExternalId(roof, AccountType.QuickBooksDesktop);
            JObject job = _agent.Store.Records("Job", list => list.Single(r => (string)r["Id"] == jobId));
            Assert.Equal(("Roof", _qb.DesktopContactHeaderPairRepositoryService.GetExternalId(bob, AccountType.QuickBooksDesktop)), ((string)job["JobName"], (string)job["CustomerId"]));
        }

        [Fact]
        public void TokenCancelledBetweenStepsStopsTheRun_ControlServiceReadsProgressFromAnId()
        {
            QuickBooksOnlineAccount account = SaveOnline();
            var source = new CancellationTokenSource();
            // Each report goes to the composition's ProgressService, which the control service
            // reads below. The source is cancelled as soon as the product step starts.
            var reporter = new Reporter(p =>
            {
                _qb.ProgressService.Report(p);
                if (p.Message == "Sync InvoiceProducts") source.Cancel();
            });

            // The cancelled token ends the run with OperationCanceledException before the invoice
            // step begins.
            Assert.Throws<OperationCanceledException>(() => _qb.OnlineSyncService.Sync(account, reporter, source.Token));

            IList<AsyncRequestProgress> all = _qb.ControlService.GetProgressList(0).Item2;
            // Only the contact and product step messages were reported before the run stopped.
            Assert.Equal(StepNames.Take(2), Steps(all));
            // Reading from id 2 must return everything after the first two entries, and the next
            // id must equal the total count.
            var (next, fromTwo) = _qb.ControlService.GetProgressList(2);
            Assert.Equal(all.Count, next);
            Assert.Equal(all.Skip(2).Select(p => p.Message), fromTwo.Select(p => p.Message));
        }
    }
}
