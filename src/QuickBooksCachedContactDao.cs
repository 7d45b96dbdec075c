/*
 * Storage access for cached contacts, inherited wholly from ObjectDao; the class adds no members.
 */
using Intuit.Ipp.Data;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedContactDao : ObjectDao<QuickBooksCachedContact>, IQuickbooksCachedEntityDao<QuickBooksCachedContact, Customer>
    {
    }
}
