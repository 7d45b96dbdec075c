/*
 * Declares the contact-record calls the customer code relies on, keyed by contact Guid.
 */
using System;
using PELDEBEX.ServerCluster.Client;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The contact side of the customers.
    /// </summary>
    public interface IInfoFloCustomContactService
    {
        ContactLong Get(Guid contactId);

        /// <summary>
        /// replicationMode is false unless the caller passes it.
        /// </summary>
        ContactLong Save(ContactLong contactLong, Guid? defaultCategoryId, bool replicationMode = false);

        ContactLong Update(ContactLong contactLong, Guid? defaultCategoryId);

        void Delete(Guid contactId);

        /// <summary>
        /// Looks up by the e-mail address within one user's data.
        /// </summary>
        ContactLong GetByEmail(Guid userId, string emailAddress);
    }
}
