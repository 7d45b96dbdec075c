using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A stored link to a QuickBooks record, marked with the edition it belongs to.
    /// </summary>
    public class QuickBooksEntityHeaderPair : BaseHeaderIdPair<Guid, string>
    {
        public AccountType AccountType { get; set; }
    }
}
