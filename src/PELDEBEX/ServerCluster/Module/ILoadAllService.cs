using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the rows of one list.
    /// </summary>
    public interface ILoadAllService<T>
    {
        PagedResult<T> LoadAll(PageSortFilter filter);
    }
}
