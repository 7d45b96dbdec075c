// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
// Every call goes to the local company store (LocalServer/CompanyStore), the QuickBooks Online server stand-in.
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.LocalServer;

namespace Intuit.Ipp.DataService
{
    /// <summary>
    /// Single-entity calls on the company of a context.
    /// </summary>
    public class DataService : IDataService
    {
        private readonly CompanyStore _store;

        public DataService(ServiceContext serviceContext)
        {
            _store = new CompanyStore(serviceContext);
        }

        public T Add<T>(T entity) where T : IEntity
        {
            return (T)(object)_store.Add((IntuitEntity)(object)entity);
        }

        public T Update<T>(T entity) where T : IEntity
        {
            return (T)(object)_store.Update((IntuitEntity)(object)entity);
        }

        public void Delete<T>(T entity) where T : IEntity
        {
            _store.Delete((IntuitEntity)(object)entity);
        }

        public T FindById<T>(T entity) where T : IEntity
        {
            IntuitEntity probe = (IntuitEntity)(object)entity;
            return (T)(object)_store.Read(probe.GetType(), probe.Id);
        }
    }
}
