namespace PELDEBEX.ServerCluster.Server.Config
{
    /// <summary>
    /// Finds a server setting; null when there is none.
    /// </summary>
    public interface IServerSettingDao
    {
        ServerSetting Get(int settingId);

        ServerSetting Get(string key);
    }
}
