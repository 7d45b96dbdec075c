/*
 * Prepares the QuickBooks Desktop customer-header sync in two steps: it initializes the desktop
 * contact entity service from the sync config, then sets the inherited m_isUseDistinction flag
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
    public class QuickBooksDesktopCustomerHeaderService : QuickBooksCustomerHeaderService
    {
        private static readonly ILogger s_logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private readonly IQuickBooksDesktopContactEntityService m_quickBooksDesktopContactEntityService;
        private readonly IServerSettingDao m_serverSettingDao;


        public QuickBooksDesktopCustomerHeaderService(
            IQuickBooksDesktopContactEntityService quickBooksDesktopContactEntityService,
            IQuickBooksConfigService quickBooksConfigService,
            IServerSettingDao serverSettingDao)
            : base(quickBooksDesktopContactEntityService, quickBooksConfigService)
        {
            m_quickBooksDesktopContactEntityService = quickBooksDesktopContactEntityService;
            m_serverSettingDao = serverSettingDao;
        }

        public override void Initialize(SyncConfig syncConfig)
        {
            // The as cast gives null when syncConfig is not a QuickBooksDesktopConfig, and that
            // null is passed on as it is.
            m_quickBooksDesktopContactEntityService.Initialize(syncConfig as QuickBooksDesktopConfig);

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
                    // as "yes" or "1", makes it write false, which turns distinction off.
                    _ = Boolean.TryParse(serverSetting.Value, out m_isUseDistinction);
                }
            }
            catch (Exception e)
            {
                s_logger.LogError(e, "Get {settingName} setting occurred error", nameof(m_isUseDistinction));
                // A lookup error is logged and the flag is reset to true, so that error does not
                // escape Initialize.
                m_isUseDistinction = true;
            }
        }

    }
}
