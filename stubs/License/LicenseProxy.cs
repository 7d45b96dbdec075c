// Stand-in for the licence server that ILicenseProxy asks (not served here).
// Nothing is licensed: every question is answered no, so the monitor never starts a sync.
namespace PELDEBEX.ServerCluster.License
{
    /// <summary>
    /// Answers no to every licence question.
    /// </summary>
    public class LicenseProxy : ILicenseProxy
    {
        public bool HasLicense(ClientFeatureType feature)
        {
            return false;
        }

        public bool HasFullLicense(ClientFeatureType feature)
        {
            return false;
        }

        public bool HasQuickBookOnlineLicense()
        {
            return false;
        }
    }
}
