using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// A project with its owner, links, members and custom fields; stored whole.
    /// </summary>
    [Serializable]
    public class ProjectLong : ObjectBase
    {
        public Entity.Project Project { get; set; }

        public Object.Entity OwnerEntity { get; set; }

        public IList<Object.Entity> BusinessEntities { get; set; } = new List<Object.Entity>();

        /// <summary>
        /// The contacts and companies the project is for.
        /// </summary>
        public IList<Object.Entity> MemberEntities { get; set; } = new List<Object.Entity>();

        public ProjectExtension Extension { get; set; }
    }
}
