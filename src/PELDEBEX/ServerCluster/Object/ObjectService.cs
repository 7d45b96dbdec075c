/*
 * Passes each save, update, delete and evict straight to the DAO it is given and adds nothing; the
 * methods are virtual so a subclass can add rules around a write.
 */
namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Hands saves, updates and deletes on to the object's DAO.
    /// </summary>
    public class ObjectService<T> : IObjectService<T> where T : ObjectBase
    {
        /// <summary>
        /// Protected so that subclasses can query the same DAO.
        /// </summary>
        protected readonly IObjectDao<T> m_objectDao;

        public ObjectService(IObjectDao<T> objectDao)
        {
            m_objectDao = objectDao;
        }

        public virtual T Save(T obj)
        {
            return m_objectDao.Save(obj);
        }

        public virtual T Update(T obj)
        {
            return m_objectDao.Update(obj);
        }

        public virtual void Delete(T obj)
        {
            m_objectDao.Delete(obj);
        }

        public virtual void Evict(T obj)
        {
            m_objectDao.Evict(obj);
        }
    }
}
