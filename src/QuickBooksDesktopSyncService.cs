/*
 * Runs one QuickBooks Desktop sync pass for an account by driving four entity syncs in a fixed
 * order: contacts, invoice products, invoices, then projects. For each stage it asks the param
 * provider to wrap the matching Desktop sync service. It skips the stage when the account's config
 * for that stage is disabled; otherwise it reports a progress message and hands the work, together
 * with the config provider, to the shared entity sync service. The cancellation token is checked
 * before each stage, so a cancel stops the pass between stages. A stage that throws is caught and
 * reported inside the entity sync service, so the later stages still run. HasLicense is a separate
 * check that Sync does not call itself.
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
    public class QuickBooksDesktopSyncService : IQuickBooksSyncService
    {
        #region Private Variables

        private static readonly ILogger Log = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IConfigProvider _configProvider;
        private readonly IQuickBooksContactSyncService _quickBooksDesktopContactSyncService;
        private readonly IQuickBooksInvoiceSyncService _quickBooksDesktopInvoiceSyncService;
        private readonly IQuickBooksInvoiceProductSyncService _quickBooksDesktopInvoiceProductSyncService;
        private readonly IQuickBooksEntitySyncService _quickBooksEntitySyncService;
        private readonly IQuickBooksSyncParamProvider _quickBooksSyncParamProvider;
        private readonly IQuickBooksJobSyncService _quickBooksDesktopJobSyncService;

        private readonly ILicenseProxy _licenseProxy;

        #endregion

        #region Constructs

        public QuickBooksDesktopSyncService(
            IConfigProvider configProvider,
            IQuickBooksContactSyncService quickBooksDesktopContactSyncService,
            IQuickBooksInvoiceSyncService quickBooksDesktopInvoiceSyncService,
            IQuickBooksInvoiceProductSyncService quickBooksDesktopInvoiceProductSyncService,
            IQuickBooksJobSyncService quickBooksDesktopJobSyncService,
            ILicenseProxy licenseProxy,
            IQuickBooksEntitySyncService quickBooksEntitySyncService,
            IQuickBooksSyncParamProvider quickBooksSyncParamProvider)
        {
            // Construction fails when AutomapperConfig.EnsureConfigured returns null, so no
            // instance exists unless that call has succeeded.
            Check.IsTrue(AutomapperConfig.EnsureConfigured() != null);
            _configProvider = configProvider;
            _quickBooksDesktopContactSyncService = quickBooksDesktopContactSyncService;
            _quickBooksDesktopInvoiceSyncService = quickBooksDesktopInvoiceSyncService;
            _quickBooksDesktopInvoiceProductSyncService = quickBooksDesktopInvoiceProductSyncService;
            _quickBooksDesktopJobSyncService = quickBooksDesktopJobSyncService;
            _licenseProxy = licenseProxy;
            _quickBooksEntitySyncService = quickBooksEntitySyncService;
            _quickBooksSyncParamProvider = quickBooksSyncParamProvider;
        }
        #endregion

        /// <summary>
        /// Both checks must pass: the QuickBooks feature must be licensed and also fully licensed.
        /// Either failure logs the same message and returns false.
        /// </summary>
        public bool HasLicense()
        {
            if (!_licenseProxy.HasLicense(ClientFeatureType.QuickBooks))
            {
                Log.LogInformation($"QB License Doesn't Match");
                return false;
            }

            if (!_licenseProxy.HasFullLicense(ClientFeatureType.QuickBooks))
            {
                Log.LogInformation($"QB License Doesn't Match");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the stage's per-account config through the param's accessor only to decide whether
        /// the stage runs; the entity sync service reads that config again itself.
        /// </summary>
        private bool IsEnabled(AccountBase account, QuickBooksSyncParam syncParam)
        {
            var config = syncParam.AccountSyncConfigFunc(account);
            return config.IsEnabled;
        }

        public void Sync(AccountBase account,IProgress<AsyncRequestProgress> progress = null,
            CancellationToken token = default(CancellationToken))
        {
            // Added before the first cancellation check, so the header is set even when the pass
            // is cancelled right away.
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);

            if (token.IsCancellationRequested)
            {
                // ThrowIfCancellationRequested throws OperationCanceledException out of Sync;
                // nothing here catches it, so all remaining stages are skipped.
                token.ThrowIfCancellationRequested();
            }

            var quickBooksContactSyncParam = _quickBooksSyncParamProvider.GetQuickBooksContactSyncParam(_quickBooksDesktopContactSyncService);

            if (IsEnabled(account, quickBooksContactSyncParam))
            {
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running, 
                    0, 100, "Sync Contacts"));
                // Errors inside this call are caught by the entity sync service and reported as
                // Failed progress, so execution goes on to the next cancellation check.
                _quickBooksEntitySyncService.Sync(account, _configProvider, quickBooksContactSyncParam, progress, token);
            }

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            var quickBooksInvoiceProductSyncParam = _quickBooksSyncParamProvider.GetQuickBooksInvoiceProductSyncParam(_quickBooksDesktopInvoiceProductSyncService);

            if (IsEnabled(account, quickBooksInvoiceProductSyncParam))
            {
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running,
                    0, 100, "Sync InvoiceProducts"));
                _quickBooksEntitySyncService.Sync(account, _configProvider, quickBooksInvoiceProductSyncParam, progress, token);
            }

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            var quickBooksInvoiceSyncParam = _quickBooksSyncParamProvider.GetQuickBooksInvoiceSyncParam(_quickBooksDesktopInvoiceSyncService);

            if (IsEnabled(account, quickBooksInvoiceSyncParam))
            {
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running,
                    0, 100, "Sync Invoices"));
                _quickBooksEntitySyncService.Sync(account, _configProvider, quickBooksInvoiceSyncParam, progress, token);
            }

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            //Project
            var quickBooksProjectSyncParam = _quickBooksSyncParamProvider.GetQuickBooksProjectSyncParam(_quickBooksDesktopJobSyncService);

            // Projects run last and use the job sync service; there is no cancellation check after
            // this stage.
            if (IsEnabled(account, quickBooksProjectSyncParam))
            {
                progress?.Report(new AsyncRequestProgress(AsyncRequestStatus.Running,
                    0, 100, "Sync Projects"));
                _quickBooksEntitySyncService.Sync(account, _configProvider, quickBooksProjectSyncParam, progress, token);
            }

            // Reached after every stage has run or been skipped. Stage failures are caught within
            // the entity sync service, so they do not keep execution from getting here.
            Log.LogDebug($"The sync for account {account.Id} completed without any error.");
        }
    }
}
