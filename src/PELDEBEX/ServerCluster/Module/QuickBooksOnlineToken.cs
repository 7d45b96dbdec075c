using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored OAuth 2 tokens of one QuickBooks Online account and its company (realm).
    /// </summary>
    public class QuickBooksOnlineToken : ObjectBase
    {
        public Guid AccountId { get; set; }

        public string Realm { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime AccessTokenExpireDateTime { get; set; }

        public DateTime RefreshTokenExpireDateTime { get; set; }
    }
}
