/*
 * Merges a user's contact and company sync headers that changed since a given time into one
 * dictionary keyed by id, and records each id's kind in the customer type cache. Contacts are
 * loaded with the category filter and companies without it. Contacts go in first, so a company
 * that shares an id with a contact replaces that entry and its cached type.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// 将通讯录联系人与往来单位的信息整合
    /// </summary>
    public class InfoFloCustomerSyncHeaderService : IInfoFloCustomerSyncHeaderService
    {
        private readonly ICompanySyncHeaderService _companySyncHeaderService;
        private readonly IContactSyncHeaderService _contactSyncHeaderService;

        /// <summary>
        /// Receives one entry per loaded id, keyed by the id's string form and valued with the kind
        /// of record the id came from.
        /// </summary>
        private readonly ICustomerTypeCacheService _customerTypeCacheService;

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoFloCustomerSyncHeaderService" /> class.
        /// </summary>
        /// <param name="companySyncHeaderService">The company sync header service.</param>
        /// <param name="contactSyncHeaderService">The contact sync header service.</param>
        /// <param name="customerTypeCacheService">联系人和往来单位的缓存类型</param>
        public InfoFloCustomerSyncHeaderService(ICompanySyncHeaderService companySyncHeaderService,
            IContactSyncHeaderService contactSyncHeaderService, ICustomerTypeCacheService customerTypeCacheService)
        {
            _companySyncHeaderService = companySyncHeaderService;
            _contactSyncHeaderService = contactSyncHeaderService;
            _customerTypeCacheService = customerTypeCacheService;
        }

        /// <summary>
        /// The category set filters contacts only; passing null acts exactly like passing an empty
        /// set. Each call builds and returns a new dictionary.
        /// </summary>
        public IDictionary<Guid, InfoFloCustomerSyncHeader> LoadAll(Guid userId, DateTime lastSyncedDateTime, ISet<Guid> categoryIds = null)
        {
            if (categoryIds == null)
            {
                categoryIds = new HashSet<Guid>(); // 如果为空，则赋一个值加快Linq
            }

            var contacts = _contactSyncHeaderService.LoadAll(userId, lastSyncedDateTime, categoryIds);
            var companies = _companySyncHeaderService.LoadAll(userId, lastSyncedDateTime);
            IDictionary<Guid, InfoFloCustomerSyncHeader> dictionary = new Dictionary<Guid, InfoFloCustomerSyncHeader>();
            foreach (var item in contacts)
            {
                // Each entry holds only one of the two headers, and the other stays unset.
                dictionary[item.Key] = new InfoFloCustomerSyncHeader { ContactSyncHeader = item.Value };
                _customerTypeCacheService.Set(item.Key.ToString(), CustomerType.Contact);
            }

            foreach (var item in companies)
            {
                // The indexer is used rather than Add, so a company id already used by a contact
                // overwrites that entry instead of throwing, and the cache call below likewise
                // overrides the contact type.
                dictionary[item.Key] = new InfoFloCustomerSyncHeader { CompanySyncHeader = item.Value };
                _customerTypeCacheService.Set(item.Key.ToString(), CustomerType.Company);
            }

            return dictionary;
        }
    }
}
