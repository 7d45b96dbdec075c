using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A category of the address book; categories form a tree through their parent.
    /// </summary>
    [Serializable]
    public class Category : ObjectBase
    {
        public Guid ParentId { get; set; }
    }
}
