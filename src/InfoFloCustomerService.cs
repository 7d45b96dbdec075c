/*
 * Presents contacts and companies as one InfoFloCustomer and sends each call to the contact or
 * company service according to CustomerType. The customer-type cache, keyed by the id's string
 * form, remembers which kind an id belongs to. Get(Guid) trusts a cached Contact or Company;
 * otherwise it tries the contact service, then the company service, and caches whichever answers.
 * Save and Update return null on null, Undefined or failed input. On success they call
 * HandleMultiInstance, which may forward a CustomerTypeChangeMessage to the invoice and project
 * message services. Delete removes the cache entry after the underlying delete.
 */
using System;
using System.Reflection;
using Microsoft.Extensions.Logging;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class InfoFloCustomerService : IInfoFloCustomerService
    {
        /// <summary>
        /// The logger is created for the declaring type, found through reflection on the static
        /// initializer.
        /// </summary>
        private static readonly ILogger Logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IInfoFloCustomContactService _infoFloCustomContactService;
        private readonly IInfoFloCustomCompanyService _infoFloCustomCompanyService;
        private readonly ICustomerTypeCacheService _customerTypeCacheService;
        /// <summary>
        /// There are two fields of the same interface, one for invoices and one for projects. Both
        /// receive the same change message in HandleMultiInstance.
        /// </summary>
        private readonly ICustomerTypeChangeMessageService _invoiceCustomerTypeChangeMessageService;
        private readonly ICustomerTypeChangeMessageService _projectCustomerTypeChangeMessageService;

        public InfoFloCustomerService(IInfoFloCustomContactService infoFloCustomContactService,
            IInfoFloCustomCompanyService infoFloCustomCompanyService,
            ICustomerTypeCacheService customerTypeCacheService,
            ICustomerTypeChangeMessageService invoiceCustomerTypeChangeMessageService,
            ICustomerTypeChangeMessageService projectCustomerTypeChangeMessageService)
        {
            _infoFloCustomContactService = infoFloCustomContactService;
            _infoFloCustomCompanyService = infoFloCustomCompanyService;
            _customerTypeCacheService = customerTypeCacheService;
            _invoiceCustomerTypeChangeMessageService = invoiceCustomerTypeChangeMessageService;
            _projectCustomerTypeChangeMessageService = projectCustomerTypeChangeMessageService;
        }

        public InfoFloCustomer Get(Guid customerId)
        {
            // Any cached result other than Company or Contact falls through to the probing below.
            var customerType = _customerTypeCacheService.Get(customerId.ToString());

            switch (customerType)
            {
                case CustomerType.Company:
                    return GetCompany(customerId);

                case CustomerType.Contact:
                    return GetContact(customerId);
            }

            // The contact service is tried before the company service. A hit is cached, so the
            // next call for this id goes straight to the right service.
            var infoFloCustomer = GetContact(customerId);

            if (infoFloCustomer != null)
            {
                _customerTypeCacheService.Set(customerId.ToString(), CustomerType.Contact);

                return infoFloCustomer;
            }

            infoFloCustomer = GetCompany(customerId);

            if (infoFloCustomer != null)
            {
                _customerTypeCacheService.Set(customerId.ToString(), CustomerType.Company);

                return infoFloCustomer;
            }

            // When neither service finds the id, nothing is cached, so later calls probe both
            // services again.
            return null;
        }

        /// <summary>
        /// This overload trusts the caller's type and neither reads nor writes the cache.
        /// </summary>
        public InfoFloCustomer Get(CustomerType customerType, Guid customerId)
        {
            switch (customerType)
            {
                case CustomerType.Company:
                    return GetCompany(customerId);

                case CustomerType.Contact:
                    return GetContact(customerId);
            }

            return null;
        }

        private InfoFloCustomer GetContact(Guid contactId)
        {
            var contactLong = _infoFloCustomContactService.Get(contactId);

            if (contactLong == null)
            {
                return null;
            }

            return new InfoFloCustomer { Contact = contactLong };
        }

        private InfoFloCustomer GetCompany(Guid companyId)
        {
            var companyLong = _infoFloCustomCompanyService.Get(companyId);

            if (companyLong == null)
            {
                return null;
            }

            return new InfoFloCustomer { Company = companyLong };
        }

        //  Create a new customer
        public InfoFloCustomer Save(InfoFloCustomer customer, Guid? defaultCategoryId, bool isDeleteOld, bool replicationMode = false)
        {
            // This stays null when the type is neither Contact nor Company, and the check further
            // down then returns null.
            InfoFloCustomer newCustomer = null;

            if (customer == null || customer.CustomerType == CustomerType.Undefined)
            {
                return null;
            }

            if (customer.CustomerType == CustomerType.Contact)
            {
                // The replication flag is passed through only on save; Update has no such
                // parameter.
                var newContact = _infoFloCustomContactService.Save(customer.Contact, defaultCategoryId, replicationMode);

                if (newContact == null)
                {
                    return null;
                }

                newCustomer = new InfoFloCustomer { Contact = newContact };
            }
            else if (customer.CustomerType == CustomerType.Company)
            {
                var newCompany = _infoFloCustomCompanyService.Save(customer.Company, defaultCategoryId, replicationMode);

                if (newCompany == null)
                {
                    return null;
                }

                newCustomer = new InfoFloCustomer { Company = newCompany };
            }

            if (newCustomer == null)
            {
                return null;
            }

            // The original customer is compared with the saved one, not with any stored copy.
            HandleMultiInstance(customer, newCustomer, isDeleteOld);

            return newCustomer;
        }

        //  Update an existing customer
        public InfoFloCustomer Update(InfoFloCustomer customer, Guid? defaultCategoryId, bool isDeleteOld)
        {
            if (customer == null || customer.CustomerType == CustomerType.Undefined)
            {
                return null;
            }

            // Unlike Save, any type other than Contact or Company leads to the explicit else
            // branch that returns null.
            InfoFloCustomer newCustomer;

            if (customer.CustomerType == CustomerType.Contact)
            {
                var newContact = _infoFloCustomContactService.Update(customer.Contact, defaultCategoryId);

                if (newContact == null)
                {
                    return null;
                }

                newCustomer = new InfoFloCustomer { Contact = newContact };
            }
            else if (customer.CustomerType == CustomerType.Company)
            {
                var newCompany = _infoFloCustomCompanyService.Update(customer.Company, defaultCategoryId);

                if (newCompany == null)
                {
                    return null;
                }

                newCustomer = new InfoFloCustomer { Company = newCompany };
            }
            else
            {
                return null;
            }

            HandleMultiInstance(customer, newCustomer, isDeleteOld);

            return newCustomer;
        }

        //  Delete an existing customer - This is a horrible function
        public void Delete(Guid customerId)
        {
            // Get may probe both services and write the cache just before the delete removes that
            // entry. An id that is not found gives null, and the delete then returns without doing
            // anything.
            var infoFloCustomer = Get(customerId);

            Delete(infoFloCustomer);
        }

        internal void HandleMultiInstance(InfoFloCustomer oldCustomer, InfoFloCustomer newCustomer, bool isDeleteOld)
        {
            // Nothing is sent when the saved customer's type differs from the incoming one.
            if (oldCustomer.CustomerType != newCustomer.CustomerType)
            {
                return;
            }

            // Messages are sent only when the incoming customer carries both a Contact and a
            // Company.
            if (oldCustomer.Contact != null && oldCustomer.Company != null)
            {
                try
                {
                    // The invoice and project services receive one shared message instance, built
                    // from the old and new customers.
                    var customerTypeChangeMessage = new CustomerTypeChangeMessage(oldCustomer, newCustomer);
                    _invoiceCustomerTypeChangeMessageService.Invoke(customerTypeChangeMessage);
                    _projectCustomerTypeChangeMessageService.Invoke(customerTypeChangeMessage);
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and swallowed so the save or update still returns its
                    // result. Because both calls share one try block, a failure in the invoice
                    // service also skips the project service.
                    Logger.LogError(exception, "Failed to Handle MultiInstance in InfoFloCustomerService");
                }
            }
        }

        public void Delete(InfoFloCustomer infoFloCustomer)
        {
            if (infoFloCustomer == null || infoFloCustomer.CustomerType == CustomerType.Undefined)
            {
                return;
            }

            if (infoFloCustomer.CustomerType == CustomerType.Company)
            {
                _infoFloCustomCompanyService.Delete(infoFloCustomer.Id);
                // The cache entry is removed only after the delete returns. If the delete throws,
                // the stale entry stays.
                _customerTypeCacheService.Remove(infoFloCustomer.Id.ToString());
            }
            else if (infoFloCustomer.CustomerType == CustomerType.Contact)
            {
                _infoFloCustomContactService.Delete(infoFloCustomer.Id);
                _customerTypeCacheService.Remove(infoFloCustomer.Id.ToString());
            }
        }

        /// <summary>
        /// The distinction is read as a company name for Company and as an email address for
        /// Contact. Any other type returns null.
        /// </summary>
        public InfoFloCustomer GetCustomer(Guid userId, CustomerType customerType, string distinction)
        {
            InfoFloCustomer infoFloCustomer = null;

            if (customerType == CustomerType.Company)
            {
                var companyLong = _infoFloCustomCompanyService.GetByName(userId, distinction);

                if (companyLong == null)
                {
                    return null;
                }

                infoFloCustomer = new InfoFloCustomer { Company = companyLong };
            }
            else if (customerType == CustomerType.Contact)
            {
                var contactLong = _infoFloCustomContactService.GetByEmail(userId, distinction);

                if (contactLong == null)
                {
                    return null;
                }

                infoFloCustomer = new InfoFloCustomer { Contact = contactLong };
            }

            return infoFloCustomer;
        }
    }
}
