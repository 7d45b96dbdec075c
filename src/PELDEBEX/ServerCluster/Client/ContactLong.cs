using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// A contact with its owner, links, addresses, numbers and custom fields; stored whole.
    /// </summary>
    [Serializable]
    public class ContactLong : ObjectBase
    {
        public Entity.Contact Contact { get; set; }

        public Object.Entity OwnerEntity { get; set; }

        /// <summary>
        /// A company to link by name, resolved before the contact is saved; the link itself is kept
        /// in <see cref="BusinessEntities"/>.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// The contact's companies and categories.
        /// </summary>
        public IList<Object.Entity> BusinessEntities { get; set; } = new List<Object.Entity>();

        public IList<PostAddress> PostAddresses { get; set; } = new List<PostAddress>();

        public IList<EmailAddress> EmailAddresses { get; set; } = new List<EmailAddress>();

        public IList<PhoneNumber> PhoneNumbers { get; set; } = new List<PhoneNumber>();

        public ContactExtension Extension { get; set; }
    }
}
