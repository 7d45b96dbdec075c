using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A sales tax by name, with its rate in percent.
    /// </summary>
    [Serializable]
    public class Tax : ObjectBase
    {
        public string Name { get; set; }

        public decimal Rate { get; set; }
    }
}
