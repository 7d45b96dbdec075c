namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Converts records between the server and the external system. The target passed in is the
    /// record to update; it is null for an add.
    /// </summary>
    public interface ISyncEntityConvertService<TExternalId, TInfoFlo, TExternal>
        where TInfoFlo : class
        where TExternal : class
    {
        void Initialize(SyncConfig syncConfig);

        TInfoFlo ConvertExternalToInfoFlo(SyncConfig syncConfig, TExternal externalEntity, TInfoFlo infoFloEntity = null);

        TExternal ConvertInfoFloToExternal(SyncConfig syncConfig, TInfoFlo infoFloEntity, TExternal externalEntity = null);
    }
}
