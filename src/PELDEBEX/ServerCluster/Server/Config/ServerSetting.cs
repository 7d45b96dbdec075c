using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Server.Config
{
    /// <summary>
    /// One setting of the server, found by its number or its key.
    /// </summary>
    [Serializable]
    public class ServerSetting : ObjectBase
    {
        public int SettingId { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
