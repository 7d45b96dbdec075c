/*
 * Repoints invoices when a customer changes type between contact and company. Invoke first finds
 * the invoices linked to the old customer's other record: the company when the new type is
 * Contact, or the contact when it is Company. It then loads each invoice through the invoice
 * service and sets its contact or company id to the new customer's. It saves only the invoices
 * whose id actually changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Spring.Transaction.Interceptor;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class InvoiceCustomerTypeChangeMessageService : ICustomerTypeChangeMessageService
    {
        private readonly IInvoiceBaseService _invoiceBaseService;
        private readonly IInvoiceToCompanyDao _invoiceToCompanyDao;
        private readonly IInvoiceToContactDao _invoiceToContactDao;

        public InvoiceCustomerTypeChangeMessageService(IInvoiceBaseService invoiceBaseService, IInvoiceToCompanyDao invoiceToCompanyDao, IInvoiceToContactDao invoiceToContactDao)
        {
            _invoiceBaseService = invoiceBaseService;
            _invoiceToCompanyDao = invoiceToCompanyDao;
            _invoiceToContactDao = invoiceToContactDao;
        }

        /// <summary>
        /// The link-table reads and the invoice updates below run in one transaction at
        /// repeatable-read isolation.
        /// </summary>
        [Transaction(IsolationLevel.RepeatableRead)]
        public void Invoke(CustomerTypeChangeMessage customerTypeChangeMessage)
        {
            if (customerTypeChangeMessage == null)
            {
                return;
            }

            if (customerTypeChangeMessage.NewCustomer == null || customerTypeChangeMessage.OldCustomer == null)
            {
                return;
            }

            // Both halves of the old customer must be present, because the lookup below reads
            // OldCustomer.Company or OldCustomer.Contact depending on the new type. If either is
            // missing, the message is ignored.
            if (customerTypeChangeMessage.OldCustomer?.Contact == null || customerTypeChangeMessage.OldCustomer?.Company == null)
            {
                return;
            }

            // Stays empty when the new type is neither Contact nor Company, so the loop below then
            // does nothing.
            IList<Guid> invoiceIdList = new List<Guid>();

            // A customer that becomes a contact takes over its former company's invoices. For
            // example, old company C linked to invoices I1 and I2 yields [I1, I2].
            if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Contact)
            {
                invoiceIdList = _invoiceToCompanyDao.GetQuery().Where(x => x.CompanyId == customerTypeChangeMessage.OldCustomer.Company.Company.Id).Select(x => x.InvoiceId).ToList();
            }
            else if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Company)
            {
                invoiceIdList = _invoiceToContactDao.GetQuery().Where(x => x.ContactId == customerTypeChangeMessage.OldCustomer.Contact.Contact.Id).Select(x => x.InvoiceId).ToList();
            }

            foreach (var invoiceId in invoiceIdList)
            {
                var invoiceShouldUpdate = false;

                var invoiceBase = _invoiceBaseService.Get(invoiceId);
                // A link row whose invoice no longer loads is skipped rather than stopping the
                // whole batch.
                if (invoiceBase == null)
                {
                    continue;
                }

                if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Contact)
                {
                    if (invoiceBase.ContactId != customerTypeChangeMessage.NewCustomer.Contact.Contact.Id)
                    {
                        invoiceShouldUpdate = true;
                        invoiceBase.ContactId = customerTypeChangeMessage.NewCustomer.Contact.Contact.Id;
                    }
                }
                else if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Company)
                {
                    if (invoiceBase.CompanyId != customerTypeChangeMessage.NewCustomer.Company.Company.Id)
                    {
                        invoiceShouldUpdate = true;
                        invoiceBase.CompanyId = customerTypeChangeMessage.NewCustomer.Company.Company.Id;
                    }
                }

                // Only invoices whose id differed are written back, so replaying the same message
                // makes no further updates.
                if (invoiceShouldUpdate)
                {
                    _invoiceBaseService.Update(invoiceBase);
                }
            }
        }
    }
}
