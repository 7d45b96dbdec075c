namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// What a custom field mapping applies to.
    /// </summary>
    public enum CustomerMappingType
    {
        InfoFloInfo,
        Project
    }
}
