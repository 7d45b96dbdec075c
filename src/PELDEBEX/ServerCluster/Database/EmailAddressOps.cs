using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// Finds records by e-mail address.
    /// </summary>
    public static class EmailAddressOps
    {
        /// <summary>
        /// The user's contacts (as CustomerContact) and companies that have the address, compared
        /// ignoring case; deleted ones are left out. The store is read through
        /// <see cref="ObjectDao{T}"/>, which opens the same file as the access.
        /// </summary>
        public static IEnumerable<Object.Entity> LoadAllEntitiesByEmailAddress(Access access, Guid userId, string emailAddress)
        {
            var contacts = new EntityStore<ContactLong>(new ObjectDao<ContactLong>(), c => c.Contact).All
                .Where(c => c.Contact.OwnerId == userId && HasAddress(c.EmailAddresses, emailAddress))
                .Select(c => new Object.Entity(EntityType.Contact, c.Id));
            var companies = new EntityStore<CompanyLong>(new ObjectDao<CompanyLong>(), c => c.Company).All
                .Where(c => c.Company.OwnerId == userId && HasAddress(c.EmailAddresses, emailAddress))
                .Select(c => new Object.Entity(EntityType.Company, c.Id));
            return contacts.Concat(companies).ToList();
        }

        private static bool HasAddress(IEnumerable<EmailAddress> addresses, string emailAddress)
        {
            return addresses.Any(a => string.Equals(a.Email, emailAddress, StringComparison.OrdinalIgnoreCase));
        }
    }
}
