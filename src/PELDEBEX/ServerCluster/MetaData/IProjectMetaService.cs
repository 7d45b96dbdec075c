using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Loads the project custom-field definitions.
    /// </summary>
    public interface IProjectMetaService
    {
        IList<ProjectMeta> LoadAll(bool flag);
    }
}
