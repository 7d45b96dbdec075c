using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// A QuickBooks Desktop account, reached through its HTTP agent.
    /// </summary>
    [Serializable]
    public class QuickBooksDesktopAccount : AccountBase
    {
        public override AccountType Type => AccountType.QuickBooksDesktop;

        public string Name { get; set; }

        public bool AutoSync { get; set; }

        public QuickBooksDesktopAuthDetails AuthDetails { get; set; }

        public QuickBooksAccountConfig Config { get; set; }
    }
}
