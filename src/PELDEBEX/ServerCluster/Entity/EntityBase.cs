using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Entity
{
    /// <summary>
    /// Owner and audit fields of a CRM record. A deleted record stays stored with IsRemoved set, so
    /// the change loaders can report the deletion.
    /// </summary>
    [Serializable]
    public class EntityBase : ObjectBase
    {
        public Guid OwnerId { get; set; }

        public Guid CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public Guid ModifiedBy { get; set; }

        public DateTime ModifiedOn { get; set; }

        public bool IsRemoved { get; set; }
    }
}
