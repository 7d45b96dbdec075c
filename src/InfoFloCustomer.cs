using System;
using PELDEBEX.ServerCluster.Client;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A customer of the server: a contact or a company. It may hold both while it changes kind;
    /// its type follows the side assigned last.
    /// </summary>
    public class InfoFloCustomer
    {
        private ContactLong _contact;
        private CompanyLong _company;

        public ContactLong Contact
        {
            get => _contact;
            set
            {
                _contact = value;
                CustomerType = value != null ? CustomerType.Contact : _company != null ? CustomerType.Company : CustomerType.Undefined;
            }
        }

        public CompanyLong Company
        {
            get => _company;
            set
            {
                _company = value;
                CustomerType = value != null ? CustomerType.Company : _contact != null ? CustomerType.Contact : CustomerType.Undefined;
            }
        }

        public CustomerType CustomerType { get; private set; }

        /// <summary>
        /// The id of the side the type names; Guid.Empty while that side is unsaved or none is set.
        /// </summary>
        public Guid Id
        {
            get
            {
                switch (CustomerType)
                {
                    case CustomerType.Contact:
                        return Contact.Contact.Id;
                    case CustomerType.Company:
                        return Company.Company.Id;
                    default:
                        return Guid.Empty;
                }
            }
        }
    }
}
