/*
 * Serves six lookup lists from six stores, one explicit interface implementation per list. All of
 * them share one private LoadAll that returns the whole table. Only payment terms can be written,
 * through Update, which matches each incoming term to a stored one by name rather than by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored lists invoices choose from: taxes, currencies, statuses, payment methods, discounts
    /// and payment terms.
    /// </summary>
    public class InvoiceLookupService : ITaxService, ICurrencyService, IInvoiceStatusService, IInvoicePaymentMethodService, IInvoiceDiscountService, IInvoiceTermService
    {
        private readonly IObjectDao<Tax> _taxDao;
        private readonly IObjectDao<Currency> _currencyDao;
        private readonly IObjectDao<InvoiceStatus> _statusDao;
        private readonly IObjectDao<InvoicePaymentMethod> _paymentMethodDao;
        private readonly IObjectDao<InvoiceDiscount> _discountDao;
        private readonly IObjectDao<InvoiceTerm> _termDao;

        public InvoiceLookupService(IObjectDao<Tax> taxDao, IObjectDao<Currency> currencyDao, IObjectDao<InvoiceStatus> statusDao,
            IObjectDao<InvoicePaymentMethod> paymentMethodDao, IObjectDao<InvoiceDiscount> discountDao, IObjectDao<InvoiceTerm> termDao)
        {
            _taxDao = taxDao;
            _currencyDao = currencyDao;
            _statusDao = statusDao;
            _paymentMethodDao = paymentMethodDao;
            _discountDao = discountDao;
            _termDao = termDao;
        }

        /// <summary>
        /// The filter is ignored: Data holds every row of the table, with no paging, sorting or
        /// filtering applied. The five lines below behave the same way.
        /// </summary>
        PagedResult<Tax> ILoadAllService<Tax>.LoadAll(PageSortFilter filter) => LoadAll(_taxDao);

        PagedResult<Currency> ILoadAllService<Currency>.LoadAll(PageSortFilter filter) => LoadAll(_currencyDao);

        PagedResult<InvoiceStatus> ILoadAllService<InvoiceStatus>.LoadAll(PageSortFilter filter) => LoadAll(_statusDao);

        PagedResult<InvoicePaymentMethod> ILoadAllService<InvoicePaymentMethod>.LoadAll(PageSortFilter filter) => LoadAll(_paymentMethodDao);

        PagedResult<InvoiceDiscount> ILoadAllService<InvoiceDiscount>.LoadAll(PageSortFilter filter) => LoadAll(_discountDao);

        PagedResult<InvoiceTerm> ILoadAllService<InvoiceTerm>.LoadAll(PageSortFilter filter) => LoadAll(_termDao);

        /// <summary>
        /// Each term is written over the stored term whose name matches ignoring case, or added when
        /// there is none.
        /// </summary>
        public IList<InvoiceTerm> Update(UpdateBag<InvoiceTerm> terms)
        {
            var written = new List<InvoiceTerm>();
            foreach (InvoiceTerm term in terms)
            {
                // One query runs per incoming term. The comparison is ordinal and ignores case, so
                // "Net 30" matches a stored "NET 30". If several stored terms match, the first one
                // the query yields is overwritten.
                InvoiceTerm stored = _termDao.GetQuery().FirstOrDefault(t => string.Equals(t.Name, term.Name, StringComparison.OrdinalIgnoreCase));
                if (stored == null)
                {
                    // A term with no name match is saved as a new row, whatever Id it carries.
                    written.Add(_termDao.Save(term));
                }
                else
                {
                    // Copying the stored Id and Version onto the incoming term makes the update
                    // target that stored row. The incoming object is changed in place.
                    term.Id = stored.Id;
                    term.Version = stored.Version;
                    written.Add(_termDao.Update(term));
                }
            }
            // The written terms come back in input order, and an empty bag gives an empty list.
            return written;
        }

        private static PagedResult<T> LoadAll<T>(IObjectDao<T> dao) where T : ObjectBase
        {
            return new PagedResult<T> { Data = dao.GetQuery().ToList() };
        }
    }
}
