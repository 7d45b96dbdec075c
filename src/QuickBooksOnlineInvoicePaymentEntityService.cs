/*
 * Keeps a local cache of QuickBooks Online payments through the shared online entity service base,
 * under the entity name InvoicePayment. Before caching, any payment that does not have exactly one
 * line is logged by document number and skipped. For cached payments, the invoice id is taken from
 * the first linked transaction of the first line. LoadAllPayment reads the cache by the configured
 * account name and invoice id, drops deleted records, and returns the stored Payment entities.
 */
using Intuit.Ipp.Core;
using System.Collections.Generic;
using Intuit.Ipp.Data;
using System.Linq;
using PELDEBEX.Utils.Common;
using Microsoft.Extensions.Logging;
using System.Reflection;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineInvoicePaymentEntityService : QuickBooksEntityServiceOnline<QuickBooksCachedInvoicePayment, Payment, QuickBooksInvoicePayment, QuickBooksInvoicePaymentHeader>,
        IQuickBooksOnlineInvoicePaymentEntityService
    {
        private readonly IQuickBooksCachedInvoicePaymentService _quickBooksCachedInvoicePaymentService;
        static readonly ILogger log = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        public QuickBooksOnlineInvoicePaymentEntityService(
            IQuickBooksDataServiceProvider quickBooksDataServiceProvider,
            IQuickBooksCacheTimeConfigService quickBooksCacheTimeConfigService,
            IQuickBooksCachedInvoicePaymentService quickBooksCachedInvoicePaymentService) :
            base(quickBooksDataServiceProvider, quickBooksCachedInvoicePaymentService, quickBooksCacheTimeConfigService)
        {
            _quickBooksCachedInvoicePaymentService = quickBooksCachedInvoicePaymentService;
        }

        protected override void SaveOrUpdateCache(Payment entity)
        {
            // A payment with no lines, or with for example two lines, returns here. It never
            // reaches the cache, so LoadAllPayment cannot find it by invoice id.
            if (entity.Line == null || entity.Line.Length != 1)
            {
                log.LogError("Ignore payment:" + entity.DocNumber );
                return; //ignore
            }
            base.SaveOrUpdateCache(entity);
        }
        protected override void SetExtraFields(Payment entity, QuickBooksCachedInvoicePayment quickBooksCachedEntity)
        {
            // Only the first linked transaction of the first line is kept as the invoice id.
            quickBooksCachedEntity.InvoiceId = entity.Line[0].LinkedTxn[0].TxnId;
        }

        protected override string EntityName => "InvoicePayment";

        /// <summary>
        /// Load all payment detail for one invoice.
        /// </summary>
        public IList<Payment> LoadAllPayment(string invoiceId)
        {
            // Deleted records are filtered out after loading, so they stay in the cache but are
            // never returned from here.
            return _quickBooksCachedInvoicePaymentService.LoadAllByInvoiceId(QuickBooksOnlineConfig.AccountName, invoiceId)
                .Where(m => !m.IsDeleted).Select(m => m.Entity).ToList();
        }

        protected override bool IsLastItemValid(Payment entity)
        {
            // A null entity is the only case rejected; any non-null payment counts as valid.
            if (entity == null) return false;

            return true;
        }
    }
}
