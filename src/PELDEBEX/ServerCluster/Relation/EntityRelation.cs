using System;

namespace PELDEBEX.ServerCluster.Relation
{
    /// <summary>
    /// A relation between two records, by their ids.
    /// </summary>
    public class EntityRelation
    {
        public Guid LeftId { get; set; }

        public Guid RightId { get; set; }
    }
}
