namespace PELDEBEX.ServerCluster.Server.Config
{
    /// <summary>
    /// Ids of server settings.
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// On: fields sent to the Desktop agent are cut to its lengths (the job service reads the same id).
        /// </summary>
        public const int ServerSettingIdForCheckQuickBooksPOSTrimStrings = 628;
    }
}
