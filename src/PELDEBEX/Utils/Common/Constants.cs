using System;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Shared constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// "Never synced": the start of a full sync, a date QuickBooks accepts in queries.
        /// </summary>
        public static readonly DateTime MinSyncDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
