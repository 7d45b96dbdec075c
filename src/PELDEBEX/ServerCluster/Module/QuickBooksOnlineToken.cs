using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The OAuth tokens of a QuickBooks Online account; its id is the account's id.
    /// </summary>
    [Serializable]
    public class QuickBooksOnlineToken : ObjectBase
    {
        public string Realm { get; set; }

        public string AccessToken { get; set; }

        public DateTime AccessTokenExpireDateTime { get; set; }

        public string RefreshToken { get; set; }

        public DateTime RefreshTokenExpireDateTime { get; set; }
    }
}
