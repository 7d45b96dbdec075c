using System;
using System.Collections.Generic;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Merges an incoming link of two ids into the stored rows: the row found by either id takes
    /// the incoming values, a second row holding the incoming second id gives it up, and a removed
    /// side is cleared. A row left with neither id is deleted.
    /// </summary>
    public static class ItemMixHelper<T, TId1, TId2> where T : class
    {
        /// <summary>
        /// How to read, clear and copy the ids of a row, and how to make a new one.
        /// </summary>
        public class ItemMixHelperConfig
        {
            public Func<T, TId1> GetId1Func { get; set; }

            public Func<T, TId2> GetId2Func { get; set; }

            public Action<T> ClearId1Func { get; set; }

            public Action<T> ClearId2Func { get; set; }

            public Func<T> CreateNewObjFunc { get; set; }

            /// <summary>
            /// Copies the first row onto the second; true when anything changed.
            /// </summary>
            public Func<T, T, bool> RefreshObjFunc { get; set; }
        }

        /// <summary>
        /// Returns the rows to save (new or changed), the rows to delete, and the first ids whose
        /// second id was freed.
        /// </summary>
        public static (IList<T> saveHeaderPairs, IList<T> deleteHeaderPairs, IList<TId1> removedExternalIds) GetChangeList(
            ItemMixHelperConfig config, T savedById1, T savedById2, T incoming, bool isId1Removed, bool isId2Removed)
        {
            var saveHeaderPairs = new List<T>();
            var deleteHeaderPairs = new List<T>();
            var removedExternalIds = new List<TId1>();

            void Keep(T item, bool isNew)
            {
                if (config.GetId1Func(item).IsDefault() && config.GetId2Func(item).IsDefault())
                {
                    if (!isNew) deleteHeaderPairs.Add(item);
                }
                else
                {
                    saveHeaderPairs.Add(item);
                }
            }

            void FreeId2(T item)
            {
                if (!config.GetId1Func(item).IsDefault()) removedExternalIds.Add(config.GetId1Func(item));
                config.ClearId2Func(item);
            }

            // Two different rows: the one found by the second id loses it to the incoming link.
            if (savedById1 != null && savedById2 != null
                && !EqualityComparer<TId1>.Default.Equals(config.GetId1Func(savedById1), config.GetId1Func(savedById2)))
            {
                FreeId2(savedById2);
                Keep(savedById2, false);
            }

            T target = savedById1 ?? savedById2;
            bool isNew = target == null;
            if (isNew) target = config.CreateNewObjFunc();
            bool isChanged = config.RefreshObjFunc(incoming, target) || isNew;
            if (isId2Removed && !config.GetId2Func(target).IsDefault())
            {
                FreeId2(target);
                isChanged = true;
            }
            if (isId1Removed && !config.GetId1Func(target).IsDefault())
            {
                config.ClearId1Func(target);
                isChanged = true;
            }
            if (isChanged) Keep(target, isNew);
            return (saveHeaderPairs, deleteHeaderPairs, removedExternalIds);
        }
    }
}
