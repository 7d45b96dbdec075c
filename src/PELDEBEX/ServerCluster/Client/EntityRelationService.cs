/*
 * Looks up the relations of one record with that record on either side. It reads the relations
 * once with the types in each order and keeps those whose matching side holds the id. Every call
 * reads the relations from the stored projects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Relation;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// Finds the relations of one record among those <see cref="EntityRelationOps"/> reads, with the
    /// record on either side.
    /// </summary>
    public class EntityRelationService : IEntityRelationService
    {
        private readonly IObjectDao<ProjectLong> _projectDao;

        public EntityRelationService(IObjectDao<ProjectLong> projectDao)
        {
            _projectDao = projectDao;
        }

        /// <summary>
        /// Takes from each relation the id on the side that is not the given record. For a relation
        /// with LeftId A and RightId B, asking for A yields B.
        /// </summary>
        public IEnumerable<Guid> ListAllIds(EntityType entityType, Guid id, EntityType otherType, EntityRelationType relationType)
        {
            return ListAllRelations(entityType, id, otherType, relationType).Select(r => r.LeftId == id ? r.RightId : r.LeftId).ToList();
        }

        public IEnumerable<EntityRelation> ListAllRelations(EntityType entityType, Guid id, EntityType otherType, EntityRelationType relationType)
        {
            IQueryable<ProjectLong> projects = _projectDao.GetQuery();
            // The first load puts the given type on the right and keeps rows whose RightId is the
            // id. The second swaps the types and matches on LeftId. The two results are
            // concatenated into one list.
            return EntityRelationOps.LoadAllRelations(projects, otherType, entityType, relationType).Where(r => r.RightId == id)
                .Concat(EntityRelationOps.LoadAllRelations(projects, entityType, otherType, relationType).Where(r => r.LeftId == id))
                .ToList();
        }
    }
}
