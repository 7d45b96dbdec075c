namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Base of the converters; a converter returns null for a record it does not convert.
    /// </summary>
    public abstract class SyncEntityConvertService<TExternalId, TInfoFlo, TExternal> : ISyncEntityConvertService<TExternalId, TInfoFlo, TExternal>
        where TInfoFlo : class
        where TExternal : class
    {
        public virtual void Initialize(SyncConfig syncConfig)
        {
        }

        public abstract TInfoFlo ConvertExternalToInfoFlo(SyncConfig syncConfig, TExternal externalEntity, TInfoFlo infoFloEntity = null);

        public abstract TExternal ConvertInfoFloToExternal(SyncConfig syncConfig, TInfoFlo infoFloEntity, TExternal externalEntity = null);
    }
}
