// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
using System;

namespace Intuit.Ipp.Data
{
    /// <summary>
    /// When the server created and last changed an entity (UTC).
    /// </summary>
    public class ModificationMetaData
    {
        public DateTime CreateTime { get; set; }
        public DateTime LastUpdatedTime { get; set; }
    }
}
