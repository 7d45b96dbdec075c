namespace PELDEBEX.ServerCluster.License
{
    /// <summary>
    /// Asks the licence server which features are licensed.
    /// </summary>
    public interface ILicenseProxy
    {
        bool HasLicense(ClientFeatureType feature);

        bool HasFullLicense(ClientFeatureType feature);

        bool HasQuickBookOnlineLicense();
    }
}
