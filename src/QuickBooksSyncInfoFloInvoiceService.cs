/*
 * Fits the invoice-base service to the sync entity contract keyed by Guid, passing get, save,
 * update and delete straight through and building a distinction key from invoice number and type.
 */
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncInfoFloInvoiceService : IQuickBooksSyncInfoFloInvoiceService, ISyncEntityService<Guid, InvoiceBase>
    {
        private readonly IInvoiceBaseService invoiceBaseService;

        public QuickBooksSyncInfoFloInvoiceService(IInvoiceBaseService invoiceBaseService)
        {
            this.invoiceBaseService = invoiceBaseService;
        }

        /// <summary>
        /// The sync configuration is ignored, so calling this or skipping it changes nothing.
        /// </summary>
        public void Initialize(SyncConfig syncConfig)
        {
        }

        public InvoiceBase Get(Guid infoFloInvoiceId)
        {
            return invoiceBaseService.Get(infoFloInvoiceId);
        }

        public InvoiceBase Save(InvoiceBase invoiceBase)
        {
            return invoiceBaseService.Save(invoiceBase);
        }

        public InvoiceBase Update(InvoiceBase invoiceBase)
        {
            return invoiceBaseService.Update(invoiceBase);
        }

        public void Delete(Guid id)
        {
            invoiceBaseService.Delete(id);
        }

        /// <summary>
        /// Returns one key joining number and type with a hyphen, e.g. 1001 and a type that formats
        /// as Credit give "1001-Credit". A null number leaves that part empty. A null entity
        /// throws.
        /// </summary>
        public IList<string> GetDistinction(InvoiceBase entity)
        {
            return new List<string>
            {
                $"{entity.InvoiceNumber}-{entity.Type}"
            };
        }
    }
}
