using System;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Base of every stored object: its key, the version that guards updates and the time of the
    /// last write.
    /// </summary>
    [Serializable]
    public class ObjectBase
    {
        public Guid Id { get; set; }

        public long Version { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
