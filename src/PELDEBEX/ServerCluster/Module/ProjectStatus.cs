using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The status of a project, by name.
    /// </summary>
    [Serializable]
    public class ProjectStatus
    {
        public string Name { get; set; }
    }
}
