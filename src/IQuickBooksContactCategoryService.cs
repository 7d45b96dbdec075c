using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The categories a contact sync works in: the chosen ones with their descendants, and the
    /// default one for new records.
    /// </summary>
    public interface IQuickBooksContactCategoryService
    {
        void InitService(Guid userId, IList<Guid> categoryIds, Guid defaultCategoryId);

        ISet<Guid> GetRelatedCategoryIds();

        Guid GetDefaultCategoryId();
    }
}
