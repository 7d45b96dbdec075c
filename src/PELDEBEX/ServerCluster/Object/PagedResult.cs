using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// The rows of one list load.
    /// </summary>
    public class PagedResult<T>
    {
        public IList<T> Data { get; set; }
    }
}
