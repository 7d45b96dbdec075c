using System.Collections.Generic;
using System.Linq;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Batching of lists.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Chunks of at most size items, in order; the last may be shorter.
        /// </summary>
        public static IEnumerable<IList<T>> Split<T>(this IList<T> list, int size)
        {
            for (var i = 0; i < list.Count; i += size)
            {
                yield return list.Skip(i).Take(size).ToList();
            }
        }
    }
}
