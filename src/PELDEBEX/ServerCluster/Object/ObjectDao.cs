using System;
using System.Linq;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Stores the objects of one type in one table of the server's store.
    /// </summary>
    public class ObjectDao<T> : IObjectDao<T> where T : ObjectBase
    {
        public IQueryable<T> GetQuery()
        {
            throw new NotImplementedException();
        }

        public IQueryable<TQuery> GetQuery<TQuery>() where TQuery : T
        {
            throw new NotImplementedException();
        }

        public T Save(T obj)
        {
            throw new NotImplementedException();
        }

        public T Update(T obj)
        {
            throw new NotImplementedException();
        }

        public void Delete(T obj)
        {
            throw new NotImplementedException();
        }

        public void Evict(T obj)
        {
        }
    }
}
