using System.Collections.Generic;
using System.Threading;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Headers of the current logical call (they flow into awaited and child calls).
    /// </summary>
    public static class ContextHeader
    {
        /// <summary>
        /// The owner of the current call; <see cref="HeaderConstant.SenderAccountIdString"/> and
        /// ContextHeaderType.FrameworkUserId are the same key.
        /// </summary>
        public const string InfoFloUserId = "UserId";

        private static readonly AsyncLocal<IDictionary<string, object>> Headers = new AsyncLocal<IDictionary<string, object>>();

        public static void AddHeader(string name, object value)
        {
            var headers = Headers.Value == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(Headers.Value);
            headers[name] = value;
            Headers.Value = headers;
        }

        /// <summary>
        /// A missing header gives default(T).
        /// </summary>
        public static T GetHeader<T>(string name)
        {
            object value = null;
            Headers.Value?.TryGetValue(name, out value);
            return value is T t ? t : default;
        }
    }
}
