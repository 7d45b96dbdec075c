/*
 * Runs a background thread that polls the account store every 5 seconds and runs at most one
 * QuickBooks sync per pass, on the online account if one exists and otherwise on the desktop
 * account. A pass only proceeds when the account is enabled, auto-sync is on or a trigger is
 * pending, the account's check interval has passed (triggers skip that check), and the service
 * reports a license. The sync runs with a per-pass cancellation token that Cancel can fire from
 * another thread. Cancellation and failure are reported to the shared progress service, and the
 * check time is recorded however the sync ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncMonitor : IQuickBooksSyncMonitor, IMonitor, IBufferedEventTarget
    {
        private static readonly ILogger m_logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IAccountService m_accountService;
        private readonly IQuickBooksSyncService m_quickBooksOnlineSyncService;
        private readonly IQuickBooksSyncService m_quickBooksDesktopSyncService;
        private readonly IQuickBooksProgressService<AsyncRequestProgress> m_quickBooksProgressService;
        private Thread m_workerThread;
        private readonly TimeSpan CHECK_REGULAR_INTERVAL = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Set by the IBufferedEventTarget.Run trigger and consumed by RunOnce; while true it
        /// bypasses both the auto-sync setting and the check interval.
        /// </summary>
        private bool m_runOnce = false;
        private readonly object m_syncLock = new object();

        /// <summary>
        /// Holds the account only while its sync is running and is null between passes.
        /// </summary>
        private AccountBase m_syncedAccount = null;
        /// <summary>
        /// Exists only during a sync; written and read under m_syncLock so that Cancel sees either
        /// the live source or null.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource = null;
        /// <summary>
        /// Keyed by account id; holds the UTC time the last sync attempt for that account ended,
        /// whether it succeeded, was cancelled or failed.
        /// </summary>
        private readonly IDictionary<Guid, DateTime> m_lastAccountCheckTime = new Dictionary<Guid, DateTime>();

        public QuickBooksSyncMonitor(IAccountService accountService, IQuickBooksSyncService quickBooksOnlineSyncService, IQuickBooksSyncService quickBooksDesktopSyncService, IQuickBooksProgressService<AsyncRequestProgress> quickBooksProgressService)
        {
            m_accountService = accountService;
            m_quickBooksOnlineSyncService = quickBooksOnlineSyncService;
            m_quickBooksDesktopSyncService = quickBooksDesktopSyncService;
            m_quickBooksProgressService = quickBooksProgressService;
        }
        /// <summary>
        /// Each call creates a new thread; a background thread does not keep the process alive.
        /// </summary>
        public void Start()
        {
            m_workerThread = new Thread(Run)
            {
                Name = nameof(QuickBooksSyncMonitor),
                IsBackground = true
            };
            m_workerThread.Start();
            m_logger.LogDebug("Sync monitor is started.");
        }

        public void Stop()
        {
            if (m_workerThread != null && m_workerThread.IsAlive)
            {
                // Abort raises ThreadAbortException inside Run, which ends its loop; Join then
                // blocks until the thread has exited.
                m_workerThread.Abort();
                m_workerThread.Join();
            }
        }

        /// <summary>
        /// Takes effect only while a sync is running; otherwise the source is null and nothing
        /// happens.
        /// </summary>
        public void Cancel()
        {
            using (TimedLock.Lock(m_syncLock))
            {
                m_cancellationTokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Returns null when no sync is running.
        /// </summary>
        public AccountBase GetSyncedAccount()
        {
            return m_syncedAccount;
        }

        internal void Run()
        {
            while (true)
            {
                try
                {
                    RunOnce();
                    Thread.Sleep(CHECK_REGULAR_INTERVAL);
                }
                catch (ThreadAbortException e)
                {
                    // Without ResetAbort the abort would be raised again at the end of this catch
                    // block, so the break below is what actually ends the loop.
                    Thread.ResetAbort();
                    m_logger.LogDebug(e, "Sync monitor is stopped.");
                    break;
                }
                catch (Exception e)
                {
                    // Any other error, including SingleOrDefault finding two accounts of one type,
                    // is logged and the loop keeps polling after the usual wait.
                    m_logger.LogError(e, "Process qboue Sync has failed.");
                    Thread.Sleep(CHECK_REGULAR_INTERVAL);
                }
            }
        }

        private void RunOnce()
        {
            var accounts = m_accountService.LoadAll();
            // SingleOrDefault throws if more than one account has this type, which ends the pass
            // in Run's catch.
            var qboAccount = (QuickBooksOnlineAccount)accounts.SingleOrDefault(e => e.Type == AccountType.QuickBooksOnline);
            var qbdAccount = (QuickBooksDesktopAccount)accounts.SingleOrDefault(e => e.Type == AccountType.QuickBooksDesktop);

            IQuickBooksSyncService syncService;
            AccountBase account;
            bool autoSync;
            // The online account wins when both kinds exist, so the desktop account is only used
            // when there is no online account.
            if (qboAccount != null)
            {
                syncService = m_quickBooksOnlineSyncService;
                account = qboAccount;
                autoSync = qboAccount.AutoSync;
            }
            else if (qbdAccount != null)
            {
                syncService = m_quickBooksDesktopSyncService;
                account = qbdAccount;
                autoSync = qbdAccount.AutoSync;
            }
            else
            {
                // none account found.
                return;
            }

            // account sync config not enabled.
            if (!account.Enabled)
            {
                return;
            }

            // account not check, so no auto and non-trigger-sync(not run once).
            if (!autoSync && !m_runOnce)
            {
                return;
            }

            // only trigger-sync can skip.
            if (!m_runOnce && m_lastAccountCheckTime.TryGetValue(account.Id, out var accountTime))
            {
                var accountCheckInterval = TimeSpan.FromSeconds(account.CheckIntervalBySeconds);
                // account not reach check interval time.
                if (DateTime.UtcNow - accountTime < accountCheckInterval)
                {
                    return;
                }
            }
            // The trigger is consumed here, even when the license check below then ends the pass
            // without syncing.
            m_runOnce = false;

            // online desktop has no license.
            if (!syncService.HasLicense())
            {
                return;
            }

            // pass validation, can start sync work.
            m_syncedAccount = account;
            // Clears the previous run's reports before this sync starts adding new ones.
            m_quickBooksProgressService.ClearProgressList();
            using (TimedLock.Lock(m_syncLock))
            {
                m_cancellationTokenSource = new CancellationTokenSource();
            }

            try
            {
                // QBO/QBD Sync
                syncService.Sync(account, m_quickBooksProgressService, m_cancellationTokenSource.Token);
                return;
            }
            catch (OperationCanceledException)
            {
                m_logger.LogInformation("Sync has cancelled.");

                // Report sync progress to cancelled.
                m_quickBooksProgressService.Report(new AsyncRequestProgress(AsyncRequestStatus.Cancelled, 100, 100, "Sync has cancelled."));

                return;
            }
            catch (Exception e)
            {
                m_logger.LogError(e, "Sync has failed.");

                // Report sync progress to failed.
                m_quickBooksProgressService.Report(new AsyncRequestProgress(AsyncRequestStatus.Failed, 100, 100, "Error : " + e.Message));

                return;
            }
            finally
            {
                // Recording the time here, after cancellation or failure too, makes the next
                // automatic pass wait a full interval.
                m_lastAccountCheckTime[account.Id] = DateTime.UtcNow;
                using (TimedLock.Lock(m_syncLock))
                {
                    // Disposed and nulled under the lock so that a concurrent Cancel never uses a
                    // disposed source.
                    m_cancellationTokenSource.Dispose();
                    m_cancellationTokenSource = null;
                }
                m_syncedAccount = null;
            }
        }

        #region IBufferedEventTarget
        /// <summary>
        /// Only sets the flag; the sync itself starts on the next pass of the worker loop, within
        /// about 5 seconds.
        /// </summary>
        void IBufferedEventTarget.Run()
        {
            m_runOnce = true;
        }
        #endregion
    }
}
