/*
 * Runs one QuickBooks Online sync pass for an account through three stages in order: contacts,
 * invoice products and invoices. Each enabled stage first fetches its SyncConfig and casts it to
 * QuickBooksOnlineConfig. It authorizes the related cache services with that config and has them
 * load everything through CacheAll, and only then runs the shared entity sync service. The invoice
 * stage fills three caches, for payments, real invoices and estimates, before it syncs.
 * Cancellation is checked before each stage. HasLicense checks the online license on its own and
 * is not called by Sync.
 */
using System;
using System.Reflection;
using System.Threading;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;

using Microsoft.Extensions.Logging;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineSyncService : IQuickBooksSyncService
    {
        #region Private Variables

        private static readonly ILogger Log = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IConfigProvider _configProvider;
        private readonly IQuickBooksContactSyncService _quickBooksOnlineContactSyncService;
        private readonly IQuickBooksInvoiceSyncService _quickBooksOnlineInvoiceSyncService;

        private readonly IQuickBooksInvoiceProductSyncService _quickBooksOnlineInvoiceProductSyncService;
         private readonly IQuickBooksEntitySyncService _quickBooksEntitySyncService;
        private readonly IQuickBooksSyncParamProvider _quickBooksSyncParamProvider;

        /// <summary>
        /// Five caches are injected separately; each stage authorizes and fills its own caches
        /// before the entity sync for that stage runs.
        /// </summary>
        private readonly IQuickBooksCacheService _quickBooksContactCacheService;
        private readonly IQuickBooksCacheService _quickBooksRealInvoiceCacheService;
        private readonly IQuickBooksCacheService _quickBooksEstimateCacheService;
        private readonly IQuickBooksCacheService _quickBooksInvoicePaymentCacheService;
        private readonly IQuickBooksCacheService _quickBooksInvoiceProductCacheService;
        private readonly ILicenseProxy _licenseProxy;

        #endregion

        #region Constructs

        public QuickBooksOnlineSyncService(
            IConfigProvider configProvider,
            IQuickBooksContactSyncService quickBooksOnlineContactSyncService,
            IQuickBooksInvoiceSyncService quickBooksOnlineInvoiceSyncService,
            IQuickBooksInvoiceProductSyncService quickBooksOnlineInvoiceProductSyncService,
            ILicenseProxy licenseProxy,
            IQuickBooksEntitySyncService quickBooksEntitySyncService,
            IQuickBooksSyncParamProvider quickBooksSyncParamProvider,
            IQuickBooksCacheService quickBooksContactCacheService,
            IQuickBooksCacheService quickBooksRealInvoiceCacheService,
            IQuickBooksCacheService quickBooksEstimateCacheService,
            IQuickBooksCacheService quickBooksInvoicePaymentCacheService,
            IQuickBooksCacheService quickBooksInvoiceProductCacheService)
        {
            // Construction fails when EnsureConfigured returns null.
            Check.IsTrue(AutomapperConfig.EnsureConfigured() != null);
            _configProvider = configProvider;
            _quickBooksOnlineContactSyncService = quickBooksOnlineContactSyncService;
            _quickBooksOnlineInvoiceSyncService = quickBooksOnlineInvoiceSyncService;
            _quickBooksOnlineInvoiceProductSyncService = quickBooksOnlineInvoiceProductSyncService;
            _licenseProxy = licenseProxy;
            _quickBooksEntitySyncService = quickBooksEntitySyncService;
            _quickBooksSyncParamProvider = quickBooksSyncParamProvider;
            _quickBooksContactCacheService = quickBooksContactCacheService;
            _quickBooksRealInvoiceCacheService = quickBooksRealInvoiceCacheService;
            _quickBooksEstimateCacheService = quickBooksEstimateCacheService;
            _quickBooksInvoicePaymentCacheService = quickBooksInvoicePaymentCacheService;
            _quickBooksInvoiceProductCacheService = quickBooksInvoiceProductCacheService;

        }
        #endregion

        public bool HasLicense()
        {
            // Only the online license is checked here, unlike the two-step license check in the
            // Desktop service.
            if (!_licenseProxy.HasQuickBookOnlineLicense())
            {
                Log.LogInformation($"QB Online License Doesn't Match");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides only whether a stage runs, using the param's per-account config accessor.
        /// </summary>
        private bool IsEnabled(AccountBase account, QuickBooksSyncParam syncParam)
        {
            var config = syncParam.AccountSyncConfigFunc(account);
            return config.IsEnabled;
        }

        public void Sync(AccountBase account, IProgress<AsyncRequestProgress> progress = null,
            CancellationToken token = default(CancellationToken))
        {
            // The header is set before the first cancellation check, so it is in place even when
            // the pass is cancelled at once.
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            // The same provider methods serve the Desktop service; here they wrap the Online sync
            // services instead.
            var quickBooksContactSyncParam = _quickBooksSyncParamProvider.GetQuickBooksContactSyncParam(_quickBooksOnlineContactSyncService);

            if (IsEnabled(account, quickBooksContactSyncParam))
            {
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running,
                    0, 100, "Sync Contacts"));
                // The config is fetched here only to authorize the cache; the entity sync below
                // fetches it again through the same provider.
                var syncConfig = _quickBooksEntitySyncService.GetSyncConfig(account, _configProvider, quickBooksContactSyncParam);
                // The as-cast yields null when the provider returns a different SyncConfig type,
                // and that null is what Authorize then receives.
                Authorize(_quickBooksContactCacheService, syncConfig as QuickBooksOnlineConfig);
                // Authorize and CacheAll run outside the entity sync's try/catch. An exception
                // here therefore leaves Sync and skips all later stages, unlike a failure inside
                // the entity sync.
                _quickBooksContactCacheService.CacheAll();
                _quickBooksEntitySyncService.Sync(account, _configProvider, quickBooksContactSyncParam, progress, token);
            }

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            var quickBooksInvoiceProductSyncParam = _quickBooksSyncParamProvider.GetQuickBooksInvoiceProductSyncParam(_quickBooksOnlineInvoiceProductSyncService);

            if (IsEnabled(account, quickBooksInvoiceProductSyncParam))
            {
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running,
                    0, 100, "Sync InvoiceProducts"));
                var syncConfig = _quickBooksEntitySyncService.GetSyncConfig(account, _configProvider, quickBooksInvoiceProductSyncParam);
                Authorize(_quickBooksInvoiceProductCacheService, syncConfig as QuickBooksOnlineConfig);
                _quickBooksInvoiceProductCacheService.CacheAll();
                _quickBooksEntitySyncService.Sync(account, _configProvider, quickBooksInvoiceProductSyncParam, progress, token);
            }

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            var quickBooksInvoiceSyncParam = _quickBooksSyncParamProvider.GetQuickBooksInvoiceSyncParam(_quickBooksOnlineInvoiceSyncService);

            if (IsEnabled(account, quickBooksInvoiceSyncParam))
            {
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running,
                    0, 100, "Sync Invoices"));
                var syncConfig = _quickBooksEntitySyncService.GetSyncConfig(account, _configProvider, quickBooksInvoiceSyncParam);
                var config = syncConfig as QuickBooksOnlineConfig;
                // One cast config serves all three invoice-related caches. Each cache is
                // authorized just before its own CacheAll, in the order payments, real invoices,
                // estimates.
                Authorize(_quickBooksInvoicePaymentCacheService, config);
                _quickBooksInvoicePaymentCacheService.CacheAll();
                Authorize(_quickBooksRealInvoiceCacheService, config);
                _quickBooksRealInvoiceCacheService.CacheAll();
                Authorize(_quickBooksEstimateCacheService, config);
                _quickBooksEstimateCacheService.CacheAll();
                // Invoices are the last stage: there is no project stage, and no cancellation
                // check follows this call.
                _quickBooksEntitySyncService.Sync(account, _configProvider, quickBooksInvoiceSyncParam, progress, token);
            }

            // Reached once the stages have run or been skipped without a thrown exception.
            Log.LogDebug($"The sync for account {account.Id} completed without any error.");
        }

        /// <summary>
        /// Blocks the calling thread on the async Authorize through GetAwaiter().GetResult(), which
        /// rethrows the original exception rather than wrapping it in an AggregateException.
        /// </summary>
        private void Authorize(IQuickBooksCacheService iQuickBooksCacheService, QuickBooksOnlineConfig config)
        {
            iQuickBooksCacheService.Authorize(config).GetAwaiter().GetResult();
        }
    }
}
