using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Relation
{
    /// <summary>
    /// Reads relations from the store. The relations this server keeps are those of a project (left)
    /// to its members (right), held in the stored projects; every other kind has none.
    /// </summary>
    public static class EntityRelationOps
    {
        /// <summary>
        /// The store is read through <see cref="ObjectDao{T}"/>, which opens the same file as the
        /// access.
        /// </summary>
        public static IEnumerable<EntityRelation> LoadAllRelations(Access access, EntityType leftType, EntityType rightType, EntityRelationType relationType)
        {
            return LoadAllRelations(new ObjectDao<ProjectLong>().GetQuery(), leftType, rightType, relationType);
        }

        public static IList<EntityRelation> LoadAllRelations(IQueryable<ProjectLong> projects, EntityType leftType, EntityType rightType, EntityRelationType relationType)
        {
            if (relationType != EntityRelationType.Project || leftType != EntityType.Project)
            {
                return new List<EntityRelation>();
            }
            return projects.AsEnumerable()
                .Where(p => !p.Project.IsRemoved)
                .SelectMany(p => (p.MemberEntities ?? Enumerable.Empty<Object.Entity>()).Where(m => m.EntityType == rightType).Select(m => new EntityRelation { LeftId = p.Id, RightId = m.Id }))
                .ToList();
        }
    }
}
