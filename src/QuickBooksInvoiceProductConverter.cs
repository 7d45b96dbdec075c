/*
 * Converts invoice products in both directions between the local InvoiceProduct model and
 * QuickBooks item wrappers, copying name, description and unit price. Initialize must run before a
 * new product is converted to QuickBooks, because the entity service it fetches supplies the
 * service context for the income-account lookup. The public overrides ignore the sync config and
 * delegate to the internal converters. Those converters update the target passed in, or create one
 * when none is given.
 */
using Microsoft.Extensions.Logging;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks {
    using System;
    using AccountModule;
    using Intuit.Ipp.Data;
    using PELDEBEX.ServerCluster.Module;

    public class QuickBooksInvoiceProductConverter : SyncEntityConvertService<string, InvoiceProduct, QuickBooksInvoiceProduct>, IQuickBooksInvoiceProductConverter {
        /// <summary>
        /// Set only by Initialize and null until then.
        /// </summary>
        private IQuickBooksInvoiceProductEntityService _quickBooksInvoiceProductEntityService;
        private readonly IQuickBooksEntityServiceFactory _quickBooksEntityServiceFactory;
        private static readonly ILogger Log = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        public QuickBooksInvoiceProductConverter(IQuickBooksEntityServiceFactory quickBooksEntityServiceFactory) {
            _quickBooksEntityServiceFactory = quickBooksEntityServiceFactory;
        }

        internal InvoiceProduct ConvertFromQuickBooksToInfoFlo(QuickBooksInvoiceProduct quickBooksItem, InvoiceProduct invoiceProduct = null) {
            // A wrapper without an entity is rejected like a null wrapper; the error is logged and
            // then thrown.
            if (quickBooksItem?.Entity == null) {
                var error = "QuickBooks Item is null";
                Log.LogError($"{GetType().Name}: {error}");
                throw new ApplicationException(error);
            }

            if (invoiceProduct == null) {
                invoiceProduct = new InvoiceProduct();
            }

            var entity = quickBooksItem.Entity;

            // Only these three fields are copied, so any other fields of an existing target keep
            // their values.
            invoiceProduct.Name             = entity.Name;
            invoiceProduct.Description      = entity.Description;
            invoiceProduct.UnitPrice        = entity.UnitPrice;

            return invoiceProduct;
        }

        internal QuickBooksInvoiceProduct ConvertFromInfoFloToQuickBooks(InvoiceProduct invoiceProduct, QuickBooksInvoiceProduct quickBooksItem = null) {
            if (invoiceProduct == null) {
                var error = "InvoiceProduct is null";
                Log.LogError($"{GetType().Name}: {error}");
                throw new ApplicationException(error);
            }

            if (quickBooksItem == null) {
                quickBooksItem = new QuickBooksInvoiceProduct();
                // The defaults below assume the new wrapper already holds an entity.
                var entity = quickBooksItem.Entity;
                // defaults
                entity.Type             = ItemTypeEnum.NonInventory;
                // Each value is paired with its Specified flag set to true, which marks that value
                // as present when the item is serialized.
                entity.TypeSpecified    = true;
                entity.Taxable          = false;
                entity.TaxableSpecified = true;
                entity.TrackQtyOnHand   = false;
                entity.TrackQtyOnHandSpecified = true;

                // Depends on Initialize having run, since the service context comes from the
                // entity service it sets.
                var incomeAccount = Helper.FindOrAddAccount(_quickBooksInvoiceProductEntityService.ServiceContext, AccountTypeEnum.Income, AccountClassificationEnum.Revenue);
                // Only new items get an income account; if the lookup returns null, the item is
                // left without an IncomeAccountRef.
                if (incomeAccount != null) {
                    entity.IncomeAccountRef = new ReferenceType {
                        name  = incomeAccount.Name,
                        Value = incomeAccount.Id,
                    };
                }
            }

            // These fields are written for both new and existing items, and Active is set to true
            // each time, so converting an inactive item reactivates it.
            var quickBooksItemEntity = quickBooksItem.Entity;
            quickBooksItemEntity.Name        = invoiceProduct.Name;
            quickBooksItemEntity.Description = invoiceProduct.Description;
            quickBooksItemEntity.UnitPrice   = invoiceProduct.UnitPrice;
            quickBooksItemEntity.UnitPriceSpecified = true;
            quickBooksItemEntity.Active      = true;
            quickBooksItemEntity.ActiveSpecified = true;

            return quickBooksItem;
        }

        public override void Initialize(SyncConfig syncConfig) {
            _quickBooksInvoiceProductEntityService = _quickBooksEntityServiceFactory.GetInvoiceProductEntityService(syncConfig);
        }

        /// <summary>
        /// syncConfig is not used in either direction.
        /// </summary>
        public override InvoiceProduct ConvertExternalToInfoFlo(SyncConfig syncConfig, QuickBooksInvoiceProduct externalEntity, InvoiceProduct infoFloEntity = null) {
            return ConvertFromQuickBooksToInfoFlo(externalEntity, infoFloEntity);
        }

        public override QuickBooksInvoiceProduct ConvertInfoFloToExternal(SyncConfig syncConfig, InvoiceProduct infoFloEntity, QuickBooksInvoiceProduct externalEntity = null) {
            return ConvertFromInfoFloToQuickBooks(infoFloEntity, externalEntity);
        }
    }
}
