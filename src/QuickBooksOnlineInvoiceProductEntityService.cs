/*
 * Loads QuickBooks Online Item records through the generic online entity base and keeps only
 * product items. Both header loads await the base result and then drop every item whose type is
 * not NonInventory, Service or Inventory. SetExtraFields copies item data into the cached form,
 * and IsLastItemValid rejects items that have no usable name.
 */
using Intuit.Ipp.Data;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineInvoiceProductEntityService : QuickBooksEntityServiceOnline<QuickBooksCachedInvoiceProduct, Item, QuickBooksInvoiceProduct, QuickBooksInvoiceProductSyncHeader>, IQuickBooksInvoiceProductEntityServiceOnline
    {
        public QuickBooksOnlineInvoiceProductEntityService(IQuickBooksDataServiceProvider quickBooksDataServiceProvider, IQuickBooksCacheTimeConfigService quickBooksCacheTimeConfigService, IQuickBooksCachedEntityService<QuickBooksCachedInvoiceProduct, Item, QuickBooksInvoiceProductSyncHeader> quickBooksCachedInvoiceProductService) : base(quickBooksDataServiceProvider, quickBooksCachedInvoiceProductService, quickBooksCacheTimeConfigService)
        {

        }

        /// <summary>
        /// Matches the Intuit Item type used as the second generic argument.
        /// </summary>
        protected override string EntityName => "Item";

        public async override Task<IList<QuickBooksInvoiceProductSyncHeader>> LoadAllHeaders(DateTime modifiedAfter)
        {
            IList<QuickBooksInvoiceProductSyncHeader> invoiceProductSyncHeaderList = await base.LoadAllHeaders(modifiedAfter);

            // The filter runs after the base has loaded every header, so the returned list can be
            // shorter than what was fetched; the ID-list overload applies the same three-type
            // filter.
            return invoiceProductSyncHeaderList.Where(e => e.Type == ItemTypeEnum.NonInventory || e.Type == ItemTypeEnum.Service || e.Type == ItemTypeEnum.Inventory).ToList();
        }

        public async override Task<IList<QuickBooksInvoiceProductSyncHeader>> LoadAllHeaders(IList<string> entityIds)
        {
            IList<QuickBooksInvoiceProductSyncHeader> invoiceProductSyncHeaderList = await base.LoadAllHeaders(entityIds);

            return invoiceProductSyncHeaderList.Where(e => e.Type == ItemTypeEnum.NonInventory || e.Type == ItemTypeEnum.Service || e.Type == ItemTypeEnum.Inventory).ToList();
        }

        protected override void SetExtraFields(Item entity, QuickBooksCachedInvoiceProduct quickBooksCachedEntity)
        {
            // An inactive item is cached as deleted, not dropped.
            quickBooksCachedEntity.IsDeleted = entity.Active == false;
            quickBooksCachedEntity.Name = entity.Name;
            quickBooksCachedEntity.Type = entity.Type;
            quickBooksCachedEntity.UnitPrice = entity.UnitPrice;
        }

        protected override bool IsLastItemValid(Item entity)
        {
            if (entity == null)
                return false;

            // A null item fails the check, and so does a blank or whitespace-only name such as "
            // ".
            if (string.IsNullOrWhiteSpace(entity.Name))
                return false;

            return true;
        }
    }
}
