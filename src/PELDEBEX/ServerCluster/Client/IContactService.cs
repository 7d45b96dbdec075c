using System;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// Loads and writes contacts.
    /// </summary>
    public interface IContactService
    {
        /// <summary>
        /// The contact, or null when it is unknown or deleted.
        /// </summary>
        ContactLong Get(Guid id);

        ContactLong Save(ContactLong contactLong, bool replicationMode);

        ContactLong Update(ContactLong contactLong);

        void Delete(Guid id);
    }
}
