using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Common
{
    /// <summary>
    /// Named context headers.
    /// </summary>
    public class ContextHeaderType
    {
        /// <summary>
        /// The owner of the current call: the same key as <see cref="ContextHeader.InfoFloUserId"/>.
        /// </summary>
        public static readonly ContextHeaderType FrameworkUserId = new ContextHeaderType(ContextHeader.InfoFloUserId);

        private ContextHeaderType(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
