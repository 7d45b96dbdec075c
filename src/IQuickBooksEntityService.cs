using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Reads and writes one kind of QuickBooks record by its QuickBooks id.
    /// </summary>
    public interface IQuickBooksEntityService<TDomain>
    {
        Task<TDomain> Get(string id);

        Task<TDomain> Save(TDomain quickBookDomain);

        Task<TDomain> Update(TDomain quickBookDomain);

        Task Delete(string id);
    }
}
