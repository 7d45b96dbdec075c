/*
 * Prepares the InfoFlo side of customer matching for a QuickBooks sync. Initialize must run first:
 * it takes the sync config, primes the shared category service and reads two server settings that
 * shape how contact names are built. LoadAllHeaders returns changed contact and company headers
 * limited to the related categories, and it drops companies when QuickBooks companies are synced
 * into InfoFlo contacts. GetDistinctions turns one header into the strings used to match it
 * against QuickBooks records: its emails, its name, or its company name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncInfoFloCustomerHeaderService : IQuickBooksSyncInfoFloCustomerHeaderService
    {
        private static readonly ILogger Logger =
            AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IInfoFloCustomerSyncHeaderService _infoFloCustomerSyncHeaderService;
        private readonly IQuickBooksConfigService _quickBooksConfigService;
        private readonly IQuickBooksContactCategoryService _quickBooksContactCategoryService;
        private readonly IServerSettingDao _serverSettingDao;
        /// <summary>
        /// Initialize sets this field, and LoadAllHeaders reads the user id from it.
        /// </summary>
        private QuickBooksSyncConfig _syncConfig;
        /// <summary>
        /// When true, a name joined without a separator is ordered last name first. The flag is
        /// also passed to NameUtils.GetFullName.
        /// </summary>
        private bool _isCompanyDistinctionCustomer;

        /// <summary>
        /// When false, contact name parts are joined with no separator.
        /// </summary>
        private bool _isDistinctConnectCharacter;

        public QuickBooksSyncInfoFloCustomerHeaderService(
            IInfoFloCustomerSyncHeaderService infoFloCustomerSyncHeaderService,
            IQuickBooksConfigService quickBooksConfigService,
            IQuickBooksContactCategoryService quickBooksContactCategoryService,
            IServerSettingDao serverSettingDao)
        {
            _infoFloCustomerSyncHeaderService = infoFloCustomerSyncHeaderService;
            _quickBooksConfigService = quickBooksConfigService;
            _quickBooksContactCategoryService = quickBooksContactCategoryService;
            _serverSettingDao = serverSettingDao;
        }

        public void Initialize(SyncConfig syncConfig)
        {
            // A config of any other type casts to null and is rejected in the same way as a null
            // config.
            _syncConfig = syncConfig as QuickBooksSyncConfig;
            if (_syncConfig == null)
            {
                throw new ApplicationException("参数不正确");
            }

            _quickBooksContactCategoryService.InitService(_syncConfig.UserId, _syncConfig.CategoryIds,
                _syncConfig.DefaultCategoryId);
            // 联系人姓名中间是否需要添加空格
            try
            {
                // Set to true before the read, so a missing setting or a null value leaves the
                // separator on.
                _isDistinctConnectCharacter = true;

                var serverSetting = _serverSettingDao.Get("DistinctConnectCharacter");

                if (serverSetting != null && serverSetting.Value != null)
                {
                    // TryParse writes false when the text is not a boolean, so an unparseable
                    // value turns the separator off instead of keeping true.
                    bool.TryParse(serverSetting.Value, out _isDistinctConnectCharacter);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "读取自版本[ 2.8.2.24 ]后增加的参数，用于区分当前版本的数据连接符为‘空’ ");
                // A failed read restores the default of true.
                _isDistinctConnectCharacter = true;
            }

            bool isCompanyDistinctionCustomer = false;
            try
            {
                var serverSetting = _serverSettingDao.Get("DistinctionCustomerOnCompany");

                if (serverSetting != null)
                {
                    // A null Value makes TryParse return false and leave the flag false.
                    bool.TryParse(serverSetting.Value, out isCompanyDistinctionCustomer);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "读取自版本[ 2.9.0.7 ]后增加的参数，是否要区分联系人中的客户数据 ");
                isCompanyDistinctionCustomer = false;
            }

            // The field is written only once, after the read has either succeeded or been caught.
            _isCompanyDistinctionCustomer = isCompanyDistinctionCustomer;
        }

        public IDictionary<Guid, InfoFloCustomerSyncHeader> LoadAllHeaders(DateTime lastSyncedDateTime)
        {
            var userId = _syncConfig.UserId;
            // These ids include the child categories that InitService expanded.
            var categoryIds = _quickBooksContactCategoryService.GetRelatedCategoryIds();
            var infofloContactHeaders = _infoFloCustomerSyncHeaderService.LoadAll(userId, lastSyncedDateTime,
                categoryIds);
            // When QuickBooks companies are synced into InfoFlo contacts, InfoFlo company headers
            // are left out of the result.
            if (_quickBooksConfigService.GetQuickBooksConfig().IsSyncQuickBooksCompanyToInfoFloContact)
            {
                // This builds a new dictionary with the same keys and drops every header whose
                // CustomerType is not Contact.
                return infofloContactHeaders.Where(m => m.Value.CustomerType == CustomerType.Contact)
                    .ToDictionary(key => key.Key, value => value.Value);
            }
            return infofloContactHeaders;
        }

        /// <summary>
        /// 依据客户(InfoFlo customer)，返回用于匹配到其它平台的客户代号。
        /// </summary>
        /// <param name="infoFloSyncHeader"></param>
        /// <returns></returns>
        public IList<string> GetDistinctions(InfoFloCustomerSyncHeader infoFloSyncHeader)
        {
            if (infoFloSyncHeader.CustomerType == CustomerType.Contact)
            {
                IList<string> list = new List<string>();
                // Email addresses come first, then the name. For example, emails a@x and b@x with
                // first name Ann and last name Lee, the separator off and distinction off, give
                // [a@x, b@x, AnnLee].
                foreach (var email in infoFloSyncHeader.ContactSyncHeader.EmailAddresses)
                {
                    list.Add(email);
                }

                var name = NameUtils.GetFullName(infoFloSyncHeader.ContactSyncHeader.FirstName,
                    infoFloSyncHeader.ContactSyncHeader.MiddleName, infoFloSyncHeader.ContactSyncHeader.LastName,
                    _isCompanyDistinctionCustomer);
                // With the connect-character setting off, the name parts are joined with no space.
                if (!_isDistinctConnectCharacter)
                {
                    // This branch drops the middle name. With distinction on, Lee and Ann give
                    // LeeAnn; with it off, they give AnnLee.
                    name = _isCompanyDistinctionCustomer
                        ? infoFloSyncHeader.ContactSyncHeader.LastName + infoFloSyncHeader.ContactSyncHeader.FirstName
                        : infoFloSyncHeader.ContactSyncHeader.FirstName + infoFloSyncHeader.ContactSyncHeader.LastName;
                }
                // A blank name is skipped, so a nameless contact is matched only by its emails.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    list.Add(name);
                }

                return list;
            }
            if (infoFloSyncHeader.CustomerType == CustomerType.Company)
            {
                // A company is matched by its name alone.
                return new List<string>{infoFloSyncHeader.CompanySyncHeader.Name};
            }
            // Any other customer type yields an empty list and so matches nothing.
            return new List<string>();
        }
    }
}
