/*
 * Builds the QuickBooks customer header sync on top of the generic header service. It passes the
 * InfoFlo header, QuickBooks header and ID-pair services to the base and keeps the QuickBooks
 * config captured in Initialize. InfoFlo headers are wrapped in QuickBooksEntityHeader, and the
 * list of headers to add from InfoFlo is split into regular adds and vendor entries. Initialize
 * must run before that split, because the split reads mConfig.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// QuickBooks <-> InfoFlo 客户头服务的实现类.
    /// </summary>
    public class QuickBooksContactSyncHeaderService : SyncHeaderService<string, InfoFloCustomerSyncHeader, QuickBooksContactHeader>, IQuickBooksContactSyncHeaderService
    {
        /// <summary>
        /// 配置信息
        /// </summary>
        private QuickBooksSyncConfig mConfig;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickBooksContactSyncHeaderService"/> class.
        /// </summary>
        /// <param name="quickBooksSyncInfoFloCustomerHeaderService">InfoFlo客户头信息服务</param>
        /// <param name="quickBooksCustomerHeaderService">QuickBooks客户头信息服务</param>
        /// <param name="quickBooksCustomerSyncIdPairService">QuickBooks和InfoFlo对账数据服务</param>
        public QuickBooksContactSyncHeaderService(
            IQuickBooksSyncInfoFloCustomerHeaderService quickBooksSyncInfoFloCustomerHeaderService,
            IQuickBooksCustomerHeaderService quickBooksCustomerHeaderService,
            ISyncHeaderIdPairService<string> quickBooksCustomerSyncIdPairService) : base(
                quickBooksSyncInfoFloCustomerHeaderService,
                quickBooksCustomerHeaderService,
                quickBooksCustomerSyncIdPairService)
        {
        }

        /// <summary>
        /// 执行初始化工作
        /// </summary>
        /// <param name="config">同步配置对象.</param>
        public override void Initialize(SyncConfig config)
        {
            // The as-cast yields null for any SyncConfig that is not a QuickBooksSyncConfig, and
            // PostProcessAddFromInfoFloList then dereferences mConfig without a check.
            this.mConfig = config as QuickBooksSyncConfig;
            
            // The config is stored before the base runs its own initialization.
            base.Initialize(config);
        }

        /// <summary>创建 InfoFlo 侧实体头.</summary>
        /// <param name="infoFloSyncHeader">InfoFlo 客户头（通常为轻量元数据）.</param>
        /// <returns>构造好的实体头.</returns>
        public override EntityHeader<Guid> CreateInfoFloEntityHeader(SyncHeader<Guid> infoFloSyncHeader)
        {
            // This wrapper is what PostProcessAddFromInfoFloList unwraps through SyncHeader to
            // read the customer type.
            return new QuickBooksEntityHeader<Guid>(infoFloSyncHeader);
        }

        /// <summary>新增名单后处理.</summary>
        /// <param name="addFromInfoFloList">名单.</param>
        /// <returns>后处理后的名单.</returns>
        protected override (List<BaseSyncHeaderPair<Guid, string>>, List<BaseSyncHeaderPair<Guid, string>>) PostProcessAddFromInfoFloList(List<BaseSyncHeaderPair<Guid, string>> addFromInfoFloList)
        {
            // When adding from InfoFlo is switched off, the list is passed through unchanged and
            // the vendor list is empty.
            if (mConfig.IsSyncAddFromInfoFlo == false)
            {
                return (addFromInfoFloList, new List<BaseSyncHeaderPair<Guid, string>>());
            }
            // A null input comes back as null in the first slot, not as an empty list.
            if (addFromInfoFloList == null || addFromInfoFloList.Count == 0)
            {
                return (addFromInfoFloList, new List<BaseSyncHeaderPair<Guid, string>>());
            }
            List<BaseSyncHeaderPair<Guid, string>> quickbooksAddFromInfoFlo = new List<BaseSyncHeaderPair<Guid, string>>();
            // Vendors go here and are returned as the second tuple element.
            List<BaseSyncHeaderPair<Guid, string>> quickbooksTransferListForVendor = new List<BaseSyncHeaderPair<Guid, string>>();
            foreach (var header in addFromInfoFloList)
            {
                // Headers not wrapped in QuickBooksEntityHeader, or not carrying an
                // InfoFloCustomerSyncHeader, fall to the else branch and count as regular adds.
                if ((header.InfoFloSyncHeader as QuickBooksEntityHeader<Guid>)?.SyncHeader is InfoFloCustomerSyncHeader customerHeader)
                {
                    // For example, input [Company, VENDOR, Contact] gives first list [Company,
                    // Contact] and second list [VENDOR], each keeping input order.
                    if (customerHeader.CustomerType == CustomerType.VENDOR)
                    {
                        quickbooksTransferListForVendor.Add(header);
                    }
                    else
                    {
                        quickbooksAddFromInfoFlo.Add(header);
                    }
                }
                else
                {
                    quickbooksAddFromInfoFlo.Add(header);
                }
            }
            return (quickbooksAddFromInfoFlo, quickbooksTransferListForVendor);
        }
    }
}
