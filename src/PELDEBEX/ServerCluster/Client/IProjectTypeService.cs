using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// Loads the project types.
    /// </summary>
    public interface IProjectTypeService
    {
        IList<ProjectType> LoadAll();
    }
}
