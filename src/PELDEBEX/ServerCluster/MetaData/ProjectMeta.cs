using System;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Definition of a project custom field.
    /// </summary>
    [Serializable]
    public class ProjectMeta : MetaBase
    {
    }
}
