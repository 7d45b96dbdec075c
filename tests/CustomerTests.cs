/*
 * Exercises the customer service that the QuickBooks composition builds over a store file in a
 * per-test temp folder. Each test gets a fresh composition from the constructor and reaches the
 * customer, contact, company, project, invoice and header services through it, so store state is
 * shared only within one test and is removed in Dispose. The tests cover saving, reading, updating
 * and deleting customers, and what happens to invoices and projects when a customer changes
 * between contact and company. They also cover sync headers filtered by owner, time and category,
 * and companies created from a contact's company name. Helpers at the end build contacts and
 * companies owned by the test user.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The customer layer over the store, built by the composition on a temp store file.
    /// </summary>
    public class CustomerTests : IDisposable
    {
        /// <summary>
        /// Holds the store file and the data folder; disposing it after each test discards
        /// everything the test wrote.
        /// </summary>
        private readonly TempFolder _temp = new TempFolder();
        private readonly QuickBooksComposition _composition;
        private readonly IInfoFloCustomerService _customers;
        /// <summary>
        /// A new owner id for each instance, and xUnit creates a new instance for every test, so
        /// owner-filtered queries see only this test's records.
        /// </summary>
        private readonly Guid _userId = Guid.NewGuid();

        public CustomerTests()
        {
            // Both settings point into the temp folder, so the composition's store exists only for
            // this test.
            _composition = new QuickBooksComposition(new NameValueCollection { { "DatabaseFile", _temp.File("crm.db") }, { "DataFolder", _temp.File("data") } });
            _customers = _composition.InfoFloCustomerService;
        }

        public void Dispose()
        {
            _temp.Dispose();
        }

        [Fact]
        public void ContactAndCompanyCustomersAreSavedReadUpdatedAndDeleted()
        {
            // A customer with only Company set is saved as a company; null passes no category and
            // false is passed as in the other saves of this class.
            InfoFloCustomer company = _customers.Save(new InfoFloCustomer { Company = Company("Acme") }, null, false);
            ContactLong ann = Contact("Ann");
            // The contact names the company saved just above; the BusinessEntities assertion below
            // expects it to be linked to that company rather than to a new one.
            ann.CompanyName = "Acme";
            InfoFloCustomer contact = _customers.Save(new InfoFloCustomer { Contact = ann }, null, false);

            InfoFloCustomer loadedContact = _customers.Get(contact.Id);
            InfoFloCustomer loadedCompany = _customers.Get(company.Id);
            Assert.Equal(CustomerType.Contact, loadedContact.CustomerType);
            Assert.Equal(CustomerType.Company, loadedCompany.CustomerType);
            // Exactly one link, a Company entity with the existing company's id, which shows that
            // the name was matched instead of creating another company.
            Assert.Equal(new[] { new Entity(EntityType.Company, company.Id) }, loadedContact.Contact.BusinessEntities);

            loadedContact.Contact.Contact.LastName = "Lee";
            loadedCompany.Company.Company.CompanyName = "Acme Ltd";
            // Updates go through the loaded customers so their ids stay the same, and the reads
            // that follow show that both kinds of change were stored.
            _customers.Update(loadedContact, null, false);
            _customers.Update(loadedCompany, null, false);
            Assert.Equal("Lee", _customers.Get(contact.Id).Contact.Contact.LastName);
            // After the reload the outer Name follows the inner CompanyName that was changed.
            Assert.Equal("Acme Ltd", _customers.Get(company.Id).Company.Name);

            _customers.Delete(contact.Id);
            _customers.Delete(company.Id);
            Assert.Null(_customers.Get(contact.Id));
            Assert.Null(_customers.Get(company.Id));
            // Deleting the company customer is expected to remove the record from the company
            // service as well, not only from the customer view.
            Assert.Null(_composition.CompanyService.Get(company.Id));
        }

        /// <summary>
        /// As the contact converter does, the customer keeps its stored contact and gets a company
        /// assigned last, so it is saved as a company of the same type it now has; only then does
        /// the guard let the change messages run.
        /// </summary>
        [Fact]
        public void ContactSavedAsCompanyMovesItsInvoicesAndJoinsItsProjects()
        {
            // Starts as a plain contact; its id is the one the invoice and the project below refer
            // to.
            InfoFloCustomer customer = _customers.Save(new InfoFloCustomer { Contact = Contact("Ann") }, null, false);
            Guid contactId = customer.Id;
            InvoiceBase invoice = _composition.InvoiceBaseService.Save(new Invoice { ContactId = contactId, OwnerId = _userId });
            var project = new ProjectLong { Project = new PELDEBEX.ServerCluster.Entity.Project { OwnerId = _userId } };
            project.MemberEntities.Add(new Entity(EntityType.Contact, contactId));
            _composition.ProjectService.Save(project, true, false);

            customer.Company = Company("Ann's Shop");
            Guid companyId = _customers.Save(customer, null, false).Id;

            InvoiceBase moved = _composition.InvoiceBaseService.Get(invoice.Id);
            // The invoice gains the new company id and keeps its contact id, so after the save it
            // refers to both.
            Assert.Equal(companyId, moved.CompanyId);
            Assert.Equal(contactId, moved.ContactId);
            // Members are expected in this order: the original contact first, then the new company
            // appended after it.
            Assert.Equal(new[] { new Entity(EntityType.Contact, contactId), new Entity(EntityType.Company, companyId) },
                _composition.ProjectService.Get(project.Id).MemberEntities);
        }

        [Fact]
        public void HeadersAreTheOwnersChangesSinceInTheChosenCategoriesAndBelow()
        {
            // Categories are saved directly through an ObjectDao: a chosen root, a child of it and
            // an unrelated one.
            var categoryDao = new ObjectDao<Category>();
            Category chosen = categoryDao.Save(new Category());
            Category child = categoryDao.Save(new Category { ParentId = chosen.Id });
            Category other = categoryDao.Save(new Category());
            // since is one minute back, so contacts modified one second after it count as changed
            // and those a day earlier do not.
            DateTime since = DateTime.UtcNow.AddMinutes(-1);
            ContactLong kept = SaveContact("Kept", since.AddSeconds(1), child.Id);
            // Removed is older than since but is deleted below; the test expects the deletion to
            // count as a change, so Removed still appears, flagged IsRemoved.
            ContactLong removed = SaveContact("Removed", since.AddDays(-1), chosen.Id);
            // Old is left out by time although its category is included.
            SaveContact("Old", since.AddDays(-1), child.Id);
            // Elsewhere is recent but sits in a category outside the chosen tree.
            SaveContact("Elsewhere", since.AddSeconds(1), other.Id);
            _composition.ContactService.Delete(removed.Id);
            // The company carries no category and no explicit ModifiedOn, yet the test expects it
            // among the category-filtered headers.
            CompanyLong company = _composition.CompanyService.Save(Company("Acme"));

            IQuickBooksContactCategoryService categories = _composition.QuickBooksContactCategoryService;
            // Only the root is chosen; because Kept is stored under the child alone,
            // GetRelatedCategoryIds must also return the child for Kept to appear.
            categories.InitService(_userId, new List<Guid> { chosen.Id }, Guid.Empty);
            IDictionary<Guid, InfoFloCustomerSyncHeader> headers = _composition.InfoFloCustomerSyncHeaderService.LoadAll(_userId, since, categories.GetRelatedCategoryIds());

            // Keys are sorted on both sides because dictionary order is not defined.
            Assert.Equal(new[] { kept.Id, removed.Id, company.Id }.OrderBy(i => i), headers.Keys.OrderBy(i => i));
            Assert.Equal(CustomerType.Contact, headers[kept.Id].CustomerType);
            Assert.Equal(new[] { "kept@example.com" }, headers[kept.Id].ContactSyncHeader.EmailAddresses);
            Assert.False(headers[kept.Id].IsRemoved);
            Assert.True(headers[removed.Id].IsRemoved);
            Assert.Equal(CustomerType.Company, headers[company.Id].CustomerType);
            Assert.Equal(company.Id, headers[company.Id].Id);
            // No chosen category means every category; another owner gets nothing.
            Assert.Equal(4, _composition.InfoFloCustomerSyncHeaderService.LoadAll(_userId, since).Count);
            Assert.Empty(_composition.InfoFloCustomerSyncHeaderService.LoadAll(Guid.NewGuid(), since));
        }

        [Fact]
        public void ContactWithAnUnknownCompanyNameGetsANewCompanyOfTheCallingUserInTheDefaultCategory()
        {
            // Puts the calling user in the context header; the OwnerId assertion below shows the
            // created company takes its owner from it.
            ContextHeader.AddHeader(ContextHeader.InfoFloUserId, _userId);
            // A random category id passed as the save's category argument, which the assertions
            // expect on the new company and on the contact.
            Guid category = Guid.NewGuid();
            ContactLong ann = Contact("Ann");
            ann.CompanyName = "New Co";

            InfoFloCustomer saved = _customers.Save(new InfoFloCustomer { Contact = ann }, category, false);

            // Finds the company that the save created, by owner, type and name.
            InfoFloCustomer company = _customers.GetCustomer(_userId, CustomerType.Company, "New Co");
            Assert.Equal(_userId, company.Company.Company.OwnerId);
            Assert.Contains(new Entity(EntityType.Category, category), company.Company.BusinessEntities);
            // The contact's entities: the created company first, then the category.
            Assert.Equal(new[] { new Entity(EntityType.Company, company.Id), new Entity(EntityType.Category, category) },
                _customers.Get(saved.Id).Contact.BusinessEntities);

            ContactLong bo = Contact("Bo");
            // With BusinessEntities null the saved contact still ends up with only the category;
            // no company is linked because Bo has no company name.
            bo.BusinessEntities = null;
            Assert.Equal(new[] { new Entity(EntityType.Category, category) },
                _customers.Get(_customers.Save(new InfoFloCustomer { Contact = bo }, category, false).Id).Contact.BusinessEntities);
        }

        /// <summary>
        /// The service decides on the new customer's type: a customer that held a company and is
        /// now a contact has its projects found through the old company.
        /// </summary>
        [Fact]
        public void CompanyBecomingAContactJoinsTheCompanysProjects()
        {
            CompanyLong company = _composition.CompanyService.Save(Company("Acme"));
            ContactLong ann = _composition.ContactService.Save(Contact("Ann"), false);
            var project = new ProjectLong { Project = new PELDEBEX.ServerCluster.Entity.Project { OwnerId = _userId } };
            project.MemberEntities.Add(new Entity(EntityType.Company, company.Id));
            _composition.ProjectService.Save(project, true, false);
            // A second project with a null member list is in the store while the message runs; the
            // test passes only if the message handles it.
            _composition.ProjectService.Save(new ProjectLong { Project = new PELDEBEX.ServerCluster.Entity.Project { OwnerId = _userId }, MemberEntities = null }, true, false);
            // The old customer holds both a contact and a company and the new one only the
            // contact, which makes this a company-to-contact change.
            var old = new InfoFloCustomer { Contact = ann, Company = company };

            // Built directly from the composition's project and relation services and invoked
            // synchronously with the old and new customers.
            new ProjectCustomerTypeChangeMessageService(_composition.ProjectService, _composition.EntityRelationService)
                .Invoke(new CustomerTypeChangeMessage(old, new InfoFloCustomer { Contact = ann }));

            // The contact is expected in the project that had listed only the company.
            Assert.Contains(new Entity(EntityType.Contact, ann.Id), _composition.ProjectService.Get(project.Id).MemberEntities);
        }

        /// <summary>
        /// Saves a contact with a chosen ModifiedOn, one category link and the lowercased name as
        /// the local part of its email, which is the address the headers test asserts for Kept.
        /// </summary>
        private ContactLong SaveContact(string name, DateTime modifiedOn, Guid categoryId)
        {
            ContactLong contact = Contact(name);
            contact.Contact.ModifiedOn = modifiedOn;
            // Adds to BusinessEntities without creating the list, relying on the list a new
            // ContactLong already has; the Bo case sets it to null on purpose.
            contact.BusinessEntities.Add(new Entity(EntityType.Category, categoryId));
            contact.EmailAddresses.Add(new PELDEBEX.ServerCluster.Property.EmailAddress { Email = name.ToLowerInvariant() + "@example.com" });
            return _composition.ContactService.Save(contact, false);
        }

        private ContactLong Contact(string firstName)
        {
            // Owned by the test user, so the owner filter in the headers test includes it.
            return new ContactLong { Contact = new PELDEBEX.ServerCluster.Entity.Contact { FirstName = firstName, OwnerId = _userId } };
        }

        private CompanyLong Company(string name)
        {
            // Owned by the test user, like the contacts.
            return new CompanyLong { Company = new PELDEBEX.ServerCluster.Entity.Company { CompanyName = name, OwnerId = _userId } };
        }
    }
}
