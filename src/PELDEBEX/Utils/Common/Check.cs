using System;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Throws when a condition does not hold.
    /// </summary>
    public static class Check
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message ?? "Check failed");
            }
        }
    }
}
