/*
 * Writes sync results into InfoFlo customers for a QuickBooks sync by wrapping the customer
 * service with the defaults the sync needs. Initialize stores the sync config, and Save and Update
 * read both that config and the category service's default category. Initialize and the category
 * service's InitService must therefore run first. Delete removes contacts only, and GetDistinction
 * builds matching keys from a stored customer's email addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncInfoFloCustomerService : IQuickBooksSyncInfoFloCustomerService
    {
        private readonly IInfoFloCustomerService _infoFloCustomerService;

        private readonly IQuickBooksContactCategoryService _quickBooksContactCategoryService;
        /// <summary>
        /// Save and Update read the IsSyncDeleteFromExternal flag from this config.
        /// </summary>
        private QuickBooksSyncConfig _quickBooksSyncConfig;
        /// <summary>
        /// Initializes a new instance of the <see cref="QuickBooksSyncInfoFloCustomerService" /> class.
        /// </summary>
        /// <param name="infoFloCustomerService">客户服务.</param>
        public QuickBooksSyncInfoFloCustomerService(IInfoFloCustomerService infoFloCustomerService,
            IQuickBooksContactCategoryService quickBooksContactCategoryService)
        {
            _infoFloCustomerService = infoFloCustomerService;
            _quickBooksContactCategoryService = quickBooksContactCategoryService;
        }

        public void Initialize(SyncConfig syncConfig)
        {
            // A config of another type is not rejected here; the field simply becomes null.
            _quickBooksSyncConfig = syncConfig as QuickBooksSyncConfig;
        }

        public InfoFloCustomer Get(Guid infoFloContactId)
        {
            return _infoFloCustomerService.Get(infoFloContactId);
        }

        /// <summary>
        /// 保存到系统中（新增或更新通讯录联系人或往来单位）
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public InfoFloCustomer Save(InfoFloCustomer customer)
        {
            if (customer == null)
            {
                return null;
            }

            // An empty id marks a new customer, which is inserted with the default category. The
            // trailing true argument is passed only on insert.
            if (customer.Id == Guid.Empty)
            {
                return _infoFloCustomerService.Save(customer, _quickBooksContactCategoryService.GetDefaultCategoryId(), _quickBooksSyncConfig.IsSyncDeleteFromExternal, true);
            }
            // Any other id updates the existing record with the same default category and delete
            // flag.
            return _infoFloCustomerService.Update(customer, _quickBooksContactCategoryService.GetDefaultCategoryId(), _quickBooksSyncConfig.IsSyncDeleteFromExternal);
        }

        public InfoFloCustomer Update(InfoFloCustomer customer)
        {
            if (customer == null)
            {
                return null;
            }

            // The routing matches Save: an empty id inserts and any other id updates, so either
            // method handles both cases.
            if (customer.Id == Guid.Empty)
            {
                return _infoFloCustomerService.Save(customer, _quickBooksContactCategoryService.GetDefaultCategoryId(), _quickBooksSyncConfig.IsSyncDeleteFromExternal, true);
            }

            return _infoFloCustomerService.Update(customer, _quickBooksContactCategoryService.GetDefaultCategoryId(), _quickBooksSyncConfig.IsSyncDeleteFromExternal);
        }

        public void Delete(Guid infoFloContactId)
        {
            // The customer is fetched first so its type can be checked before anything is deleted.
            InfoFloCustomer customer = _infoFloCustomerService.Get(infoFloContactId);
            // Customers of no type and unknown ids are ignored rather than reported.
            if (customer == null || customer.CustomerType == CustomerType.Undefined)
            {
                return;
            }

            if (customer.CustomerType == CustomerType.Company)
            {
                // 往来单位在系统添加后不允许被删除
                return;
            }

            // Only contacts reach this call, because unknown ids, Undefined types and companies
            // have all returned above.
            _infoFloCustomerService.Delete(infoFloContactId);
        }

        /// <summary>
        /// 客戶區分 (InfoFlo customer)，返回用于匹配到其它平台的客户代号。
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public IList<string> GetDistinction(InfoFloCustomer entity)
        {
            if (entity == null)
            {
                return new List<string>();
            }

            if (entity.CustomerType == CustomerType.Contact)
            {
                // For example, a contact with emails a@x and b@x yields [a@x, b@x]. A contact
                // without emails gets an empty list, because this method adds no name.
                if (entity.Contact?.EmailAddresses != null && entity.Contact?.EmailAddresses?.Count != 0)
                {
                    return entity.Contact.EmailAddresses.Select(m => m.Email).ToList();
                }
            }

            // A contact without emails falls through to here, fails this test and ends with the
            // empty list.
            if (entity.CustomerType == CustomerType.Company)
            {
                if (entity.Company?.EmailAddresses != null && entity.Company?.EmailAddresses?.Count != 0)
                {
                    return entity.Company.EmailAddresses.Select(m => m.Email).ToList();
                }
            }
            // Customers of any other type, or without email addresses, produce no matching keys.
            return new List<string>();
        }
    }
}
