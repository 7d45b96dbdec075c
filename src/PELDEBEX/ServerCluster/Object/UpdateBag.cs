using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Rows handed to a service to be written in one call.
    /// </summary>
    public class UpdateBag<T> : List<T>
    {
    }
}
