/*
 * Keeps the stored contacts in one store, for which each record's Contact serves as the entity
 * part, and answers both the read and write calls and the sync-header queries from it. LoadAll
 * filters the contacts changed since a time by owner and category, then maps each to a header
 * built from its names and e-mails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// The stored contacts, and their sync headers.
    /// </summary>
    public class ContactService : IContactService, IContactSyncHeaderService
    {
        private readonly EntityStore<ContactLong> _contacts;

        public ContactService(IObjectDao<ContactLong> contactDao)
        {
            // The selector hands the store each record's Contact entity.
            _contacts = new EntityStore<ContactLong>(contactDao, c => c.Contact);
        }

        public ContactLong Get(Guid id)
        {
            return _contacts.Get(id);
        }

        public ContactLong Save(ContactLong contactLong, bool replicationMode)
        {
            return _contacts.Save(contactLong);
        }

        public ContactLong Update(ContactLong contactLong)
        {
            return _contacts.Update(contactLong);
        }

        public void Delete(Guid id)
        {
            _contacts.Delete(id);
        }

        /// <summary>
        /// The user's contacts changed since the given time, deleted ones marked removed. An empty
        /// category set means every category; otherwise a contact must be in one of them.
        /// </summary>
        public IDictionary<Guid, ContactSyncHeader> LoadAll(Guid userId, DateTime since, ISet<Guid> categoryIds)
        {
            // Example: with categories {A}, a contact filed only under category B is dropped, but
            // with an empty set it is kept. ToDictionary throws if two contacts share an id.
            return _contacts.ChangedSince(since)
                .Where(c => c.Contact.OwnerId == userId)
                .Where(c => categoryIds.Count == 0 || c.BusinessEntities.Any(e => e.EntityType == EntityType.Category && categoryIds.Contains(e.Id)))
                .ToDictionary(c => c.Id, c => new ContactSyncHeader
                {
                    Id = c.Id,
                    IsRemoved = c.Contact.IsRemoved,
                    LastUpdate = c.Contact.ModifiedOn,
                    FirstName = c.Contact.FirstName,
                    MiddleName = c.Contact.MiddleName,
                    LastName = c.Contact.LastName,
                    EmailAddresses = c.EmailAddresses.Select(e => e.Email).ToList()
                });
        }
    }
}
