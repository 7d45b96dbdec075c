namespace PELDEBEX.ServerCluster.License
{
    /// <summary>
    /// A licensed feature of the client.
    /// </summary>
    public enum ClientFeatureType
    {
        QuickBooks
    }
}
