/*
 * Passes invoice product reads and writes straight to one EntityStore, and builds sync headers
 * from the products it reports changed since a given time. Unlike the company and invoice header
 * loaders, there is no owner filter, so every caller gets the same headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored invoice products, and their sync headers.
    /// </summary>
    public class InvoiceProductService : IInvoiceProductService, IInvoiceProductSyncHeaderService
    {
        private readonly EntityStore<InvoiceProduct> _products;

        public InvoiceProductService(IObjectDao<InvoiceProduct> productDao)
        {
            _products = new EntityStore<InvoiceProduct>(productDao, p => p);
        }

        public InvoiceProduct Get(Guid id)
        {
            return _products.Get(id);
        }

        public InvoiceProduct Save(InvoiceProduct invoiceProduct)
        {
            return _products.Save(invoiceProduct);
        }

        public InvoiceProduct Update(InvoiceProduct invoiceProduct)
        {
            return _products.Update(invoiceProduct);
        }

        public void Delete(Guid id)
        {
            _products.Delete(id);
        }

        /// <summary>
        /// Every product changed since the given time, deleted ones marked removed.
        /// </summary>
        public IDictionary<Guid, InvoiceProductSyncHeader> LoadAll(DateTime since)
        {
            // Headers are keyed by product id. Each header copies the product's removal flag,
            // ModifiedOn as LastUpdate, and its Name and UnitPrice.
            return _products.ChangedSince(since).ToDictionary(p => p.Id, p => new InvoiceProductSyncHeader
            {
                Id = p.Id,
                IsRemoved = p.IsRemoved,
                LastUpdate = p.ModifiedOn,
                Name = p.Name,
                UnitPrice = p.UnitPrice
            });
        }
    }
}
