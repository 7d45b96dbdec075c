// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
using Intuit.Ipp.Security;

namespace Intuit.Ipp.Core
{
    /// <summary>
    /// Names the company (RealmId) that calls go to.
    /// </summary>
    public class ServiceContext
    {
        public ServiceContext(string realmId, IntuitServicesType serviceType, OAuth2RequestValidator requestValidator)
        {
            RealmId = realmId;
        }

        /// <summary>
        /// Folder of the local QuickBooks Online server stand-in: one sub-folder per company (RealmId).
        /// Set once by the composition root (or a test) before any call.
        /// </summary>
        public static string LocalStoreRoot { get; set; }

        internal string RealmId { get; }
    }
}
