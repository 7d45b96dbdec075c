using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads categories.
    /// </summary>
    public interface ICategoryService
    {
        /// <summary>
        /// The given categories and all categories below them.
        /// </summary>
        ISet<Category> LoadCategoriesIncludeChild(Guid userId, ISet<Guid> categoryIds);
    }
}
