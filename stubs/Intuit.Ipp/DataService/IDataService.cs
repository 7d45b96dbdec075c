// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
using Intuit.Ipp.Data;

namespace Intuit.Ipp.DataService
{
    /// <summary>
    /// Create, read, update and delete of single entities.
    /// </summary>
    public interface IDataService
    {
        T Add<T>(T entity) where T : IEntity;

        T Update<T>(T entity) where T : IEntity;

        void Delete<T>(T entity) where T : IEntity;

        T FindById<T>(T entity) where T : IEntity;
    }
}
