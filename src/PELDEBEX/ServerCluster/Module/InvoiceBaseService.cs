/*
 * Keeps invoices and estimates in two EntityStores, choosing the store by the object's runtime
 * type. After each save or update, Link replaces the record's company and contact link rows with
 * ones built from CompanyId and ContactId, so a changed customer leaves no old link behind. Delete
 * removes the id from both stores and clears its links. LoadAll merges the changes from both
 * stores into one set of headers for one owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored invoices and estimates (a table each), their sync headers, and the links from each
    /// to its company and contact, rewritten whenever the invoice is written.
    /// </summary>
    public class InvoiceBaseService : IInvoiceBaseService, IInvoiceSyncHeaderService
    {
        private readonly EntityStore<Invoice> _invoices;
        private readonly EntityStore<Estimate> _estimates;
        private readonly IInvoiceToCompanyDao _invoiceToCompanyDao;
        private readonly IInvoiceToContactDao _invoiceToContactDao;

        public InvoiceBaseService(IObjectDao<Invoice> invoiceDao, IObjectDao<Estimate> estimateDao, IInvoiceToCompanyDao invoiceToCompanyDao, IInvoiceToContactDao invoiceToContactDao)
        {
            _invoices = new EntityStore<Invoice>(invoiceDao, i => i);
            _estimates = new EntityStore<Estimate>(estimateDao, e => e);
            _invoiceToCompanyDao = invoiceToCompanyDao;
            _invoiceToContactDao = invoiceToContactDao;
        }

        public InvoiceBase Get(Guid id)
        {
            // The cast gives both sides of ?? the base type. The estimate store is asked only when
            // the invoice store returns null.
            return (InvoiceBase)_invoices.Get(id) ?? _estimates.Get(id);
        }

        public InvoiceBase Save(InvoiceBase invoiceBase)
        {
            // Anything that is not an Invoice is cast to Estimate, so any other InvoiceBase
            // subclass throws InvalidCastException here. Update chooses its store the same way.
            return Link(invoiceBase is Invoice invoice ? _invoices.Save(invoice) : _estimates.Save((Estimate)invoiceBase));
        }

        public InvoiceBase Update(InvoiceBase invoiceBase)
        {
            return Link(invoiceBase is Invoice invoice ? _invoices.Update(invoice) : _estimates.Update((Estimate)invoiceBase));
        }

        public void Delete(Guid id)
        {
            // Delete is not told which type the id names, so it is removed from both stores. Both
            // link tables are then cleared by passing an empty linked id, which makes Relink add
            // nothing.
            _invoices.Delete(id);
            _estimates.Delete(id);
            Relink(_invoiceToCompanyDao, id, Guid.Empty, null);
            Relink(_invoiceToContactDao, id, Guid.Empty, null);
        }

        /// <summary>
        /// The user's invoices and estimates changed since the given time, deleted ones marked
        /// removed.
        /// </summary>
        public IDictionary<Guid, InvoiceSyncHeader> LoadAll(Guid userId, DateTime since)
        {
            // Invoices and estimates go into one dictionary keyed by id, so ToDictionary throws if
            // an invoice and an estimate returned here share an id.
            return _invoices.ChangedSince(since).Cast<InvoiceBase>()
                .Concat(_estimates.ChangedSince(since))
                .Where(i => i.OwnerId == userId)
                .ToDictionary(i => i.Id, i => new InvoiceSyncHeader
                {
                    Id = i.Id,
                    IsRemoved = i.IsRemoved,
                    LastUpdate = i.ModifiedOn,
                    InvoiceNumber = i.InvoiceNumber,
                    InvoiceType = i.Type
                });
        }

        private InvoiceBase Link(InvoiceBase invoiceBase)
        {
            Relink(_invoiceToCompanyDao, invoiceBase.Id, invoiceBase.CompanyId, id => new InvoiceToCompany { InvoiceId = invoiceBase.Id, CompanyId = id });
            Relink(_invoiceToContactDao, invoiceBase.Id, invoiceBase.ContactId, id => new InvoiceToContact { InvoiceId = invoiceBase.Id, ContactId = id });
            return invoiceBase;
        }

        /// <summary>
        /// Replaces the invoice's links by one to the given record, or by none for an empty id.
        /// </summary>
        private static void Relink<T>(IObjectDao<T> linkDao, Guid invoiceId, Guid linkedId, Func<Guid, T> createLink) where T : InvoiceLink
        {
            // ToList gathers the matching links before any are deleted, so the query is not
            // enumerated while its rows are being removed.
            foreach (T link in linkDao.GetQuery().Where(l => l.InvoiceId == invoiceId).ToList())
            {
                linkDao.Delete(link);
            }
            if (linkedId != Guid.Empty)
            {
                linkDao.Save(createLink(linkedId));
            }
        }
    }
}
