namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Saves, updates and deletes the objects of one type.
    /// </summary>
    public interface IObjectService<T> where T : ObjectBase
    {
        T Save(T obj);

        T Update(T obj);

        void Delete(T obj);
    }
}
