using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Definition of one custom field: its key in the extension values, its shown name and its type.
    /// </summary>
    [Serializable]
    public class MetaBase : ObjectBase
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public DataType DataType { get; set; }
    }
}
