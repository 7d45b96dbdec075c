using System;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// The clock, so tests can set the time.
    /// </summary>
    public interface IDateTime
    {
        DateTime UtcNow { get; }
    }
}
