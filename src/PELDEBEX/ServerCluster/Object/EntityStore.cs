using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Entity;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// The write rules the CRM services share for a stored record whose audit fields sit on an
    /// <see cref="EntityBase"/> (the record itself or the main entity of an aggregate). A save gives
    /// a new record its id, an update writes over the stored version, a delete only marks the record
    /// removed so the change loaders still report it, and a removed record is no longer found.
    /// </summary>
    public class EntityStore<T> where T : ObjectBase
    {
        private readonly IObjectDao<T> _objectDao;
        private readonly Func<T, EntityBase> _entityOf;

        public EntityStore(IObjectDao<T> objectDao, Func<T, EntityBase> entityOf)
        {
            _objectDao = objectDao;
            _entityOf = entityOf;
        }

        /// <summary>
        /// Every record that is not removed.
        /// </summary>
        public IEnumerable<T> All => _objectDao.GetQuery().AsEnumerable().Where(x => !_entityOf(x).IsRemoved);

        public T Get(Guid id)
        {
            return All.SingleOrDefault(x => x.Id == id);
        }

        public T Save(T record)
        {
            EntityBase entity = _entityOf(record);
            if (entity.Id == Guid.Empty)
            {
                entity.Id = Guid.NewGuid();
            }
            Stamp(record);
            return _objectDao.Save(record);
        }

        /// <summary>
        /// The last write wins: the stored version is taken over, so a copy built by the caller
        /// updates as well as the loaded record does.
        /// </summary>
        public T Update(T record)
        {
            Stamp(record);
            record.Version = _objectDao.GetQuery().Single(x => x.Id == record.Id).Version;
            return _objectDao.Update(record);
        }

        public void Delete(Guid id)
        {
            T record = Get(id);
            if (record == null)
            {
                return;
            }
            _entityOf(record).IsRemoved = true;
            _entityOf(record).ModifiedOn = DateTime.UtcNow;
            _objectDao.Update(record);
        }

        /// <summary>
        /// Records modified at or after the given time, removed ones included.
        /// </summary>
        public IEnumerable<T> ChangedSince(DateTime since)
        {
            return _objectDao.GetQuery().AsEnumerable().Where(x => _entityOf(x).ModifiedOn >= since);
        }

        /// <summary>
        /// The record's id follows its entity's id; a record written without a modification time
        /// gets the current one.
        /// </summary>
        private void Stamp(T record)
        {
            EntityBase entity = _entityOf(record);
            record.Id = entity.Id;
            if (entity.ModifiedOn == default)
            {
                entity.ModifiedOn = DateTime.UtcNow;
            }
        }
    }
}
