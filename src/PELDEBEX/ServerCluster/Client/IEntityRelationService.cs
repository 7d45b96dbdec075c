using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Relation;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// Finds the relations of one record.
    /// </summary>
    public interface IEntityRelationService
    {
        /// <summary>
        /// Ids of the records of the other type related to the given one.
        /// </summary>
        IEnumerable<Guid> ListAllIds(EntityType entityType, Guid id, EntityType otherType, EntityRelationType relationType);

        IEnumerable<EntityRelation> ListAllRelations(EntityType entityType, Guid id, EntityType otherType, EntityRelationType relationType);
    }
}
