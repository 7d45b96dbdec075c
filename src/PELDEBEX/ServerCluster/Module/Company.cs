using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A company by its id and name.
    /// </summary>
    [Serializable]
    public class Company : ObjectBase
    {
        public string Name { get; set; }
    }
}
