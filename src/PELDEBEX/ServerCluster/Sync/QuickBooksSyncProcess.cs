/*
 * Runs QuickBooks-to-InfoFlo syncs on a background thread, started by the constructor, that polls
 * once a second. Each pass rereads quickbooks_sync.xml and runs only when the config is enabled or
 * SyncNow was requested, and the interval has passed. It then builds both services and a fresh
 * QuickBooksSyncEngine. On success both stored cursors get the run's start time and the file is
 * saved. On failure, signalled through _syncStopped, the old cursors stay. The flags shared with
 * callers are each read and written under their own TimedLock.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.XML;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Sync
{
    public class QuickBooksSyncProcess : MarshalByRefObject, IQuickBooksSyncProcess
    {
        private readonly object _syncNowLock = new object();
        private readonly object _isExitingLock = new object();
        private readonly object _isSyncingLock = new object();

        private readonly ILog _logger;
        private QuickBooksSyncConfig _syncConfig;
        private bool _isSyncNow;
        private bool _isExiting;
        private bool _isSyncing;
        private DateTime _lastSync = DateTime.MinValue;

        public const string SyncConfigFile = "quickbooks_sync.xml";

        private bool _syncStopped;

        public QuickBooksSyncProcess()
        {
            _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

            _logger.DebugFormat("Domain:{0}", AppDomain.CurrentDomain.Id);

            InitSyncThread();
        }

        private bool IsExiting
        {
            get { using (TimedLock.Lock(_isExitingLock)) { return _isExiting; } }
            set { using (TimedLock.Lock(_isExitingLock)) { _isExiting = value; } }
        }

        private bool IsSyncing
        {
            get { using (TimedLock.Lock(_isSyncingLock)) { return _isSyncing; } }
            set { using (TimedLock.Lock(_isSyncingLock)) { _isSyncing = value; } }
        }

        private bool IsSyncNow
        {
            get { using (TimedLock.Lock(_syncNowLock)) { return _isSyncNow; } }
            set { using (TimedLock.Lock(_syncNowLock)) { _isSyncNow = value; } }
        }

        /// <summary>
        /// Called from outside the sync thread. The request is dropped while a run is in progress,
        /// and StartSync clears it when the next run ends. A pending request bypasses both
        /// IsEnabled and the interval check.
        /// </summary>
        public void SyncNow()
        {
            if(!IsSyncing)
                IsSyncNow = true;
        }

        public QuickBooksSyncConfig QBSyncConfig
        {
            // Read from the working directory on every access. A missing or unreadable file yields
            // null, which makes the sync loop skip the pass.
            get
            {
                try
                {
                    if (File.Exists(SyncConfigFile))
                        return XmlDataClass.FromXmlFile<QuickBooksSyncConfig>(SyncConfigFile);
                }
                catch (Exception ex)
                {
                    _logger.Error("Can't load 'quickbooks_sync.xml' file", ex);
                }

                return null;
            }
            set
            {
                // Save failures are only logged, so the stored cursors stay as they were and the
                // next run retries the same window.
                try
                {
                    XmlDataClass.ToXmlFile(value, SyncConfigFile);
                }
                catch (Exception ex)
                {
                    _logger.Error("Can't save 'quickbooks_sync.xml' file", ex);
                }
            }
        }

        private void InitSyncThread()
        {
            // Keeps a second thread from starting. The thread is a background thread, so it does
            // not keep the process alive.
            if (_syncThread != null) return;

            IsExiting = false;
            _syncThread = new System.Threading.Thread(SyncProcess)
            {
                Name = "QuickBooks_Sync_Thread",
                IsBackground = true
            };
            _syncThread.Start();
        }

        private void SyncProcess()
        {
            while (!IsExiting)
            {
                try
                {
                    // A continue inside the try still passes through finally, so every skipped
                    // pass also waits one second.
                    if (IsSyncing)
                        continue;

                    _syncConfig = QBSyncConfig;
                    if(_syncConfig == null)
                        continue;

                    if (!_syncConfig.IsEnabled && !IsSyncNow)
                        continue;
                        
                    _lastSync = _syncConfig.DestLastSync;
                    // Without a stored time, the cursor is set one interval back so the first run
                    // starts at once. With Interval 15 the elapsed time is then at least 15
                    // minutes.
                    if (_lastSync == DateTime.MinValue)
                        _lastSync = DateTime.UtcNow.AddMinutes(-_syncConfig.Interval);

                    // Example with Interval 15: a last sync 10 minutes ago skips the pass, while
                    // one 15 or more minutes ago runs.
                    if (!IsSyncNow && DateTime.UtcNow.Subtract(_lastSync).TotalMinutes < _syncConfig.Interval)
                        continue;

                    // create sync param
                    _logger.DebugFormat("Creating Sync Param ...");
                    // DestFrom takes the stored DestLastSync directly, not the fallback above, so
                    // a first run passes DateTime.MinValue to the destination.
                    var param = new QuickBooksSyncParam
                    {
                        SrcFrom = _syncConfig.SrcLastSync.ToLocalTime(), // convert to local time
                        DestFrom = _syncConfig.DestLastSync,
                        UserId = _syncConfig.UserId,
                        SyncDest = new InfoFloSyncService(),
                        SyncSrc = new QuickBooksSyncService(),
                        Mappings = _syncConfig.GetMappings()
                    };

                    // QB -> InfoFlo
                    var infoFloSyncServiceConfig = new InfoFloSyncServiceConfig
                    {
                        UserId = _syncConfig.UserId,
                        PhoneSuffixes = _syncConfig.PhoneSuffixes,
                        PhoneAction = _syncConfig.PhoneAction,
                        AddressAction = _syncConfig.AddressAction,
                        EmailAction = _syncConfig.EmailAction,
                        UpdateCustomFields = _syncConfig.UpdateCustomFields,
                        Mappings = _syncConfig.GetMappings(),
                        CompanyCategories = _syncConfig.CompanyCategories,
                        ContactCategories = _syncConfig.ContactCategories
                    };
                    // Both services are configured before the engine is built around them.
                    // SetConfig on the QuickBooks service also sets the connection URL its queries
                    // use.
                    param.SyncDest.SetConfig(infoFloSyncServiceConfig);

                    // QB -> InfoFlo
                    var quickBooksSyncServiceConfig = new QuickBooksSyncServiceConfig
                    {
                        QuickBooksURL = _syncConfig.QuickBooksURL,
                        Mappings = param.Mappings
                    };
                    param.SyncSrc.SetConfig(quickBooksSyncServiceConfig);

                    // create and connect sync engine        
                    _syncEngine = new QuickBooksSyncEngine(param);
                    _syncEngine.SyncException += _OnSyncException;
                    
                    // start sync process
                    _logger.DebugFormat("Starting Sync Engine ...");
                    var syncStart = DateTime.UtcNow;
                    StartSync();

                    // update sync status
                    _logger.DebugFormat("Saving Sync Config ...");
                    // A non-empty error string from the destination marks the run as failed even
                    // when the engine raised no SyncException.
                    var ex = param.SyncDest.GetErrors();
                    lock (_syncStoppedLock)
                    {
                        // A run counts as failed if the engine raised SyncException or threw, or
                        // the destination reported errors; the flag is cleared so the next run starts
                        // fresh. Failed runs keep the old times, so the same window is tried
                        // again.
                        if (_syncStopped || !String.IsNullOrEmpty(ex))
                        {
                            _logger.DebugFormat("Sync not success:{0}", ex);
                            _syncStopped = false;
                        }
                        else
                        {
                            // Both cursors get the time this run started, so the next run also
                            // picks up records changed while this one ran.
                            _lastSync = syncStart;
                            _syncConfig.DestLastSync = _lastSync;
                            _syncConfig.SrcLastSync = _lastSync;
                            QBSyncConfig = _syncConfig;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Sync Error", ex);
                }
                finally
                {
                    // Also reached after an exception, so a failing pass is retried after one
                    // second rather than in a tight loop.
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            }
        }

        private void _OnSyncException(object sender, Exception ex)
        {
            // Called by the engine's SyncException event and by StartSync's catch. SyncProcess
            // reads and clears the flag under the same lock after the run.
            lock (_syncStoppedLock)
            {
                _syncStopped = true;
            }
        }

        /// <summary>
        /// Static, so this lock is shared by every instance in the AppDomain, while _syncStopped
        /// belongs to each instance.
        /// </summary>
        private static readonly object _syncStoppedLock = new object();
        private QuickBooksSyncEngine _syncEngine;
        private System.Threading.Thread _syncThread;
        private void StartSync()
        {
            try
            {
                IsSyncing = true;
                _syncEngine.Sync();
            }
            catch (Exception ex)
            {
                _logger.Error("Sync ends with error", ex);
                // Treats a thrown exception like a raised SyncException, so the cursors are not
                // advanced.
                _OnSyncException(this, ex);
            }
            finally
            {
                IsSyncing = false;
                IsSyncNow = false;
            }
        }
    }
}
