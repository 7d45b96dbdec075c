using System;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// A reference to a stored record by its type and id; two references are equal when both match.
    /// </summary>
    [Serializable]
    public class Entity
    {
        public Entity()
        {
        }

        public Entity(EntityType entityType, Guid id)
        {
            EntityType = entityType;
            Id = id;
        }

        public Guid Id { get; set; }

        public EntityType EntityType { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Entity other && other.EntityType == EntityType && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ (int)EntityType;
        }
    }
}
