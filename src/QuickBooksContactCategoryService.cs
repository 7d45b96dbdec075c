/*
 * Holds the category scope of a QuickBooks sync. InitService expands the configured categories
 * with their child categories and records a preferred default, and the two getters then read that
 * state. Before InitService the set is empty, so the getters return no ids and Guid.Empty.
 */
using PELDEBEX.ServerCluster.Module;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksContactCategoryService : IQuickBooksContactCategoryService
    {
        private readonly ICategoryService _categoryService;
        private ISet<Category> _relatedCategories;
        private Guid _defaultCategoryId;

        public QuickBooksContactCategoryService(ICategoryService categoryService)
        {
            _categoryService = categoryService;
            _relatedCategories = new HashSet<Category>();
        }

        public void InitService(Guid userId, IList<Guid> categoryIds, Guid defaultCategoryId)
        {
            // Each call replaces the set; the id list is copied into a set, so duplicate ids
            // collapse.
            _relatedCategories = _categoryService.LoadCategoriesIncludeChild(userId, new HashSet<Guid>(categoryIds));
            _defaultCategoryId = defaultCategoryId;
        }

        public ISet<Guid> GetRelatedCategoryIds()
        {
            return new HashSet<Guid>(_relatedCategories.Select(r=>r.Id));
        }

        public Guid GetDefaultCategoryId()
        {
            // The null check covers a loader that returns null.
            if (_relatedCategories != null && _relatedCategories.Any())
            {
                // When the configured default is not in the expanded set, the first category in
                // the set's enumeration order is used instead.
                var defaultCategory = _relatedCategories?.FirstOrDefault(r => r.Id == _defaultCategoryId) ??
                                      _relatedCategories.First();
                return defaultCategory.Id;
            }
            // Guid.Empty means there are no categories at all.
            return Guid.Empty;
        }
    }
}
