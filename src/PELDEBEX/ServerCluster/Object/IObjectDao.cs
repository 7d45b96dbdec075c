using System.Linq;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Stores the objects of one type in the server's store.
    /// </summary>
    public interface IObjectDao<T> where T : ObjectBase
    {
        IQueryable<T> GetQuery();

        IQueryable<TQuery> GetQuery<TQuery>() where TQuery : T;

        T Save(T obj);

        T Update(T obj);

        void Delete(T obj);

        void Evict(T obj);
    }
}
