using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A kind of project.
    /// </summary>
    [Serializable]
    public class ProjectType : ObjectBase
    {
        public string Name { get; set; }
    }
}
