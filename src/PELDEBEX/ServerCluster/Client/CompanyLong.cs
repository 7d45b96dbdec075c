using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// A company with its owner, categories, addresses, numbers and custom fields; stored whole. As
    /// a <see cref="Module.Company"/> it carries the company's id and name.
    /// </summary>
    [Serializable]
    public class CompanyLong : Module.Company
    {
        public Entity.Company Company { get; set; }

        public Object.Entity OwnerEntity { get; set; }

        public IList<Object.Entity> BusinessEntities { get; set; } = new List<Object.Entity>();

        public IList<PostAddress> PostAddresses { get; set; } = new List<PostAddress>();

        public IList<EmailAddress> EmailAddresses { get; set; } = new List<EmailAddress>();

        public IList<PhoneNumber> PhoneNumbers { get; set; } = new List<PhoneNumber>();

        public CompanyExtension Extension { get; set; }
    }
}
