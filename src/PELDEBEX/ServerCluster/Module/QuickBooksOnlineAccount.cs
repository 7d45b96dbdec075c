using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A QuickBooks Online account. Its token is stored apart, under the account's id.
    /// </summary>
    [Serializable]
    public class QuickBooksOnlineAccount : AccountBase
    {
        public override AccountType Type => AccountType.QuickBooksOnline;

        public string EmailAddress { get; set; }

        public bool AutoSync { get; set; }

        public QuickBooksOnlineToken Token { get; set; }

        public QuickBooksAccountConfig Config { get; set; }
    }
}
