/*
 * Finds one stored setting by number or key; the base DAO loads every setting and the match runs
 * in memory.
 */
using System.Linq;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Server.Config
{
    /// <summary>
    /// The stored server settings.
    /// </summary>
    public class ServerSettingDao : ObjectDao<ServerSetting>, IServerSettingDao
    {
        public ServerSetting Get(int settingId)
        {
            // Gives null when nothing matches, and throws when two rows share the number.
            return GetQuery().SingleOrDefault(s => s.SettingId == settingId);
        }

        public ServerSetting Get(string key)
        {
            return GetQuery().SingleOrDefault(s => s.Key == key);
        }
    }
}
