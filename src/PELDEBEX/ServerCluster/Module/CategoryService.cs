using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored category tree.
    /// </summary>
    public class CategoryService : ICategoryService
    {
        private readonly IObjectDao<Category> _categoryDao;

        public CategoryService(IObjectDao<Category> categoryDao)
        {
            _categoryDao = categoryDao;
        }

        /// <summary>
        /// The given categories and every category below them, each once. Categories are shared by
        /// all users, so the user plays no part.
        /// </summary>
        public ISet<Category> LoadCategoriesIncludeChild(Guid userId, ISet<Guid> categoryIds)
        {
            List<Category> all = _categoryDao.GetQuery().ToList();
            var found = new HashSet<Guid>(categoryIds.Where(id => all.Any(c => c.Id == id)));
            int count;
            do
            {
                count = found.Count;
                found.UnionWith(all.Where(c => found.Contains(c.ParentId)).Select(c => c.Id));
            }
            while (found.Count != count);
            return new HashSet<Category>(all.Where(c => found.Contains(c.Id)));
        }
    }
}
