using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Where the QuickBooks Desktop agent listens and how to sign in to it.
    /// </summary>
    [Serializable]
    public class QuickBooksDesktopAuthDetails
    {
        public string CertificateCompanyName { get; set; }

        public string ServerName { get; set; }

        public int Port { get; set; }

        public string AccessId { get; set; }
    }
}
