/*
 * Exposes local invoice products to the QuickBooks sync by passing Get, Save, Update and Delete
 * unchanged to the injected product service. No setup is needed, so Initialize is empty. This side
 * builds no distinction keys, and GetDistinction throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncInfoFloInvoiceProductService : IQuickBooksSyncInfoFloInvoiceProductService
    {
        private readonly IInvoiceProductService _invoiceProductService;

        public QuickBooksSyncInfoFloInvoiceProductService(IInvoiceProductService invoiceProductService)
        {
            _invoiceProductService = invoiceProductService;
        }

        public void Initialize(SyncConfig syncConfig) { }

        public InvoiceProduct Get(Guid id)
        {
            return _invoiceProductService.Get(id);
        }

        public InvoiceProduct Save(InvoiceProduct invoiceProduct)
        {
            return _invoiceProductService.Save(invoiceProduct);
        }

        public InvoiceProduct Update(InvoiceProduct invoiceProduct)
        {
            return _invoiceProductService.Update(invoiceProduct);
        }

        public void Delete(Guid id)
        {
            _invoiceProductService.Delete(id);
        }

        /// <summary>
        /// The QuickBooks-side entity service returns a name-price key, but this side returns no
        /// entity key, so callers cannot match on it.
        /// </summary>
        public IList<string> GetDistinction(InvoiceProduct entity)
        {
            throw new NotSupportedException();
        }
    }
}
