using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// QuickBooks 与 InfoFlo 客户实体双向同步服务（使用 <see cref="IQuickBooksContactConverter"/> 进行映射）.
    /// </summary>
    public class QuickBooksContactSyncService : SyncService<string, InfoFloCustomer, QuickBooksCustomer>, IQuickBooksContactSyncService 
    {
        /// <summary>Initializes a new instance of the <see cref="QuickBooksContactSyncService"/> class.
        /// </summary>
        /// <param name="quickBooksContactConverter">InfoFlo客户转换成QuickBooks客户的转换服务.</param>
        /// <param name="quickBooksSyncInfoFloCustomerService">InfoFlo联系人信息服务.</param>
        /// <param name="quickBooksCustomerService">QuickBooks联系人信息服务.</param>
        /// <param name="quickBooksContactSyncHeaderService">QuickBooks联系人头信息服务.</param>
        public QuickBooksContactSyncService(
            IQuickBooksContactConverter quickBooksContactConverter,
            IQuickBooksSyncInfoFloCustomerService quickBooksSyncInfoFloCustomerService,
            IQuickBooksCustomerService quickBooksCustomerService,
            IQuickBooksContactSyncHeaderService quickBooksContactSyncHeaderService) : base(
                quickBooksContactConverter,
                quickBooksSyncInfoFloCustomerService,
                quickBooksCustomerService,
                quickBooksContactSyncHeaderService) 
        { 
        }

        #region 重写父类方法

        /// <summary>
        /// 获取显示名称.
        /// </summary>
        /// <param name="infoFloEntity">InfoFlo实体.</param>
        protected override string GetDisplayName(InfoFloCustomer infoFloEntity)
        {
            if (infoFloEntity == null) return "";
            // Companies use the company name; this may return null when the company is missing,
            // unlike the other branches, which return an empty string.
            if (infoFloEntity.CustomerType == CustomerType.Company)
            {
                return infoFloEntity.Company?.Company.CompanyName;
            }
            if (infoFloEntity.CustomerType == CustomerType.Contact)
            {
                // Any missing name part becomes empty, so a contact with neither name gives a
                // single space and one with only a first name gives "Ann ".
                return infoFloEntity.Contact?.Contact?.FirstName + " " + infoFloEntity.Contact?.Contact?.LastName;
            }
            // Any customer type other than company or contact has no display name.
            return "";
        }

        /// <summary>
        /// 获取显示名称.
        /// </summary>
        /// <param name="externalEntity">外部实体.</param>
        protected override string GetDisplayName(QuickBooksCustomer externalEntity)
        {
            if (externalEntity == null) return "";
            // Never returns null, so callers can use the QuickBooks name without a null check.
            return externalEntity.Entity?.DisplayName ?? "";
        }

        /// <summary>
        /// 实体类型.
        /// </summary>
        protected override string EntityType => "Customer";

        /// <summary>
        /// 外部系统名称.
        /// </summary>
        protected override string ExternalName => "QuickBooks";
        #endregion
    }
}
