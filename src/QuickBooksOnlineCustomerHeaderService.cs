/*
 * Prepares the QuickBooks Online customer-header sync in two steps: it authorizes the online
 * contact entity service with the sync config, then sets the inherited m_isUseDistinction flag
 * from server setting 826. The flag starts as true, and only a non-null setting value can change
 * it.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Reflection;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Server;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineCustomerHeaderService : QuickBooksCustomerHeaderService
    {
        private static readonly ILogger s_logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private readonly IQuickBooksOnlineContactEntityService m_quickBooksOnlineContactEntityService;
        private readonly IServerSettingDao m_serverSettingDao;
        public QuickBooksOnlineCustomerHeaderService(
            IQuickBooksOnlineContactEntityService quickBooksOnlineContactEntityService,
            IQuickBooksConfigService quickBooksConfigService,
            IServerSettingDao serverSettingDao)
            : base(quickBooksOnlineContactEntityService, quickBooksConfigService)
        {
            m_quickBooksOnlineContactEntityService = quickBooksOnlineContactEntityService;
            m_serverSettingDao = serverSettingDao;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // Authorization is waited on synchronously and sits outside the try, so an
            // authorization failure escapes Initialize and the setting is never read.
            m_quickBooksOnlineContactEntityService.Authorize(syncConfig as QuickBooksOnlineConfig).GetAwaiter().GetResult();
            //decide to use distinction
            try
            {
                // The default is set before the lookup, so a missing setting or a null value
                // leaves the flag true.
                m_isUseDistinction = true;
                ServerSetting serverSetting = m_serverSettingDao.Get(826);
                if (serverSetting != null && serverSetting.Value != null)
                {
                    // TryParse ignores case and surrounding whitespace, but any other text, such
                    // as "yes", makes it write false, which turns distinction off.
                    _ = Boolean.TryParse(serverSetting.Value, out m_isUseDistinction);
                }
            }
            catch (Exception e)
            {
                s_logger.LogError(e, "Get {settingName} setting occurred error", nameof(m_isUseDistinction));
                // A lookup error is logged and the flag is reset to true, so only this part of
                // Initialize is kept from throwing.
                m_isUseDistinction = true;
            }
        }
    }
}
