/*
 * Wraps the contact service and links each contact to a company and a default category before it
 * is saved or updated. Save and Update run UpdateBusinessEntitiesForNewCompany when CompanyName is
 * non-null, then UpdateBusinessEntitiesForContact, and then hand the contact to the contact
 * service. The company step links to a company with a matching name, or else creates and saves a
 * new one owned by the current framework user. That company is written before the contact save is
 * attempted. Delete goes ahead only when no Company or ConstructionQuoteCustomer relation
 * references the contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Relation;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Property;
using Spring.Transaction.Interceptor;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class InfoFloCustomContactService : IInfoFloCustomContactService
    {
        private readonly IContactService _infoFloContactService;
        private readonly ICompanyDao _companyDao;
        private readonly ICompanyService _companyService;
        private readonly IEntityRelationService _entityRelationService;

        public InfoFloCustomContactService(
            IContactService contactService,
            ICompanyDao companyDao,
            ICompanyService companyService,
            IEntityRelationService entityRelationService)
        {
            _infoFloContactService = contactService;
            _companyDao = companyDao;
            _companyService = companyService;
            _entityRelationService = entityRelationService;
        }

        public ContactLong Get(Guid contactId)
        {
            return _infoFloContactService.Get(contactId);
        }

        private void UpdateBusinessEntitiesForNewCompany(ContactLong contactLong, string companyName, Guid? defaultCategoryId)
        {
            // This tests contactLong.CompanyName rather than the companyName parameter, so a blank
            // or whitespace-only name skips company linking even though Save and Update call this
            // for any non-null name.
            if (!string.IsNullOrWhiteSpace(contactLong.CompanyName))
            {
                // The list is created when missing so the Add calls below cannot fail on null.
                contactLong.BusinessEntities ??= new List<Object.Entity>();
                //  Match an existing company
                var company = _companyDao.GetByName(companyName);

                if (company != null)
                {
                    // This check keeps a repeated save from linking the same company twice.
                    if (!contactLong.BusinessEntities.Any(e => e.EntityType == EntityType.Company && e.Id == company.Id))
                    {
                        contactLong.BusinessEntities.Add(new Object.Entity() { Id = company.Id, EntityType = EntityType.Company });
                    }
                }
                else
                {
                    //  Try to create a company
                    //  Either from QBD or QBO
                    var userId = ContextHeader.GetHeader<Guid>(ContextHeaderType.FrameworkUserId.Name);

                    // The framework user id read from the request context header becomes both the
                    // company's OwnerId and its User owner entity.
                    var newCompanyLong = new CompanyLong
                    {
                        Company = new Entity.Company { OwnerId = userId, CompanyName = contactLong.CompanyName },
                        OwnerEntity = new Object.Entity { EntityType = EntityType.User, Id = userId }
                    };
                    // A null default category is treated like Guid.Empty, which means the new
                    // company gets no category.
                    defaultCategoryId ??= Guid.Empty;

                    if (defaultCategoryId != Guid.Empty)
                    {
                        newCompanyLong.BusinessEntities = new List<Object.Entity> { new Object.Entity { Id = defaultCategoryId.Value, EntityType = EntityType.Category } };
                    }

                    // The company is saved at once and separately from the contact. The id in the
                    // returned result is the one the contact is linked to.
                    var saveResult = _companyService.Save(newCompanyLong);

                    // No duplicate check is needed here because the company was just created.
                    contactLong.BusinessEntities.Add(new Object.Entity() { Id = saveResult.Company.Id, EntityType = EntityType.Company });
                }
            }
        }

        private static void UpdateBusinessEntitiesForContact(ContactLong contactLong, Guid? defaultCategoryId)
        {
            if (!defaultCategoryId.HasValue || defaultCategoryId.Value == Guid.Empty)
            {
                return;
            }

            // The company is skipped when the contact has a stored id and appears in a
            // construction-quote relation. Because the operator is a non-short-circuit &, the
            // relation scan runs on every call. For example, an Empty id makes NeverSave true and
            // the condition false, so the category is added. A stored id found in the relations
            // returns early.
            if (!NeverSave(contactLong) & IsInConstructionQuote(contactLong.Contact.Id))
            {
                return;
            }

            // The list is created if missing. The Any check keeps the category from being linked
            // twice.
            contactLong.BusinessEntities ??= new List<Object.Entity>();
            if (!contactLong.BusinessEntities.Any(e => e.EntityType == EntityType.Category && e.Id == defaultCategoryId))
            {
                contactLong.BusinessEntities.Add(new Object.Entity() { Id = defaultCategoryId.Value, EntityType = EntityType.Category });
            }
        }

        //  Check if the customer is in construction Quote relation
        private static bool IsInConstructionQuote(Guid customerId)
        {
            // The method opens its own access scope and loads every ConstructionQuoteCustomer
            // relation between contacts.
            using var access = Access.NewAccess(ContextHeaderType.FrameworkUserId.Name);
            var constructionQuoteCustomerRelations = EntityRelationOps.LoadAllRelations(access, EntityType.Contact, EntityType.Contact, EntityRelationType.ConstructionQuoteCustomer);

            ISet<Guid> customerIds = new HashSet<Guid>();

            foreach (var customerRelations in constructionQuoteCustomerRelations)
            {
                // Both sides of each relation are collected, so a contact counts whether it sits
                // on the left or the right end.
                customerIds.Add(customerRelations.LeftId);
                customerIds.Add(customerRelations.RightId);
            }

            return customerIds.Contains(customerId);
        }

        private static bool NeverSave(ContactLong contactLong)
        {
            // A Guid.Empty id marks a contact that has not been stored yet.
            return contactLong.Contact.Id == Guid.Empty;
        }

        public ContactLong Save(ContactLong contactLong, Guid? defaultCategoryId, bool replicationMode = false)
        {
            if (contactLong.CompanyName != null)
            {
                UpdateBusinessEntitiesForNewCompany(contactLong, contactLong.CompanyName, defaultCategoryId);
            }

            UpdateBusinessEntitiesForContact(contactLong, defaultCategoryId);

            return _infoFloContactService.Save(contactLong, replicationMode);
        }

        public ContactLong Update(ContactLong contactLong, Guid? defaultCategoryId)
        {
            if (contactLong.CompanyName != null)
            {
                UpdateBusinessEntitiesForNewCompany(contactLong, contactLong.CompanyName, defaultCategoryId);
            }

            UpdateBusinessEntitiesForContact(contactLong, defaultCategoryId);

            return _infoFloContactService.Update(contactLong);
        }

        public void Delete(Guid contactId)
        {
            //  Although we no longer create a company-contact relation, it does not hurt to keep this code for backwards compatibility
            if (!_entityRelationService.ListAllIds(EntityType.Contact, contactId, EntityType.User, EntityRelationType.Company).Any()
                && !_entityRelationService.ListAllIds(EntityType.Contact, contactId, EntityType.Contact, EntityRelationType.ConstructionQuoteCustomer).Any())
            {
                // This is reached only when the contact has neither a Company relation to a user
                // nor a ConstructionQuoteCustomer relation. Otherwise the delete is skipped
                // without any error.
                _infoFloContactService.Delete(contactId);
            }
        }

        public ContactLong GetByEmail(Guid userId, string emailAddress)
        {
            // A blank address returns null before any database access is opened.
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return null;
            }

            using var access = Access.NewAccess(ContextHeaderType.FrameworkUserId.Name);
            // Only the first Contact entity holding the address is used. Entities of other types
            // that share the address are ignored.
            var entity = EmailAddressOps.LoadAllEntitiesByEmailAddress(access, userId, emailAddress).FirstOrDefault(e => e.EntityType == EntityType.Contact);

            if (entity != null)
            {
                return Get(entity.Id);
            }

            return null;
        }
    }
}
