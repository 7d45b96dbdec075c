/*
 * Serves the stored invoice-product ID pairings for QuickBooks Online accounts. The constructor
 * passes the DAO to the generic base. The parameterless load calls the base's account-type
 * overload and copies the result into a list.
 */
using PELDEBEX.ServerCluster.Module;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Pair repository for Online accounts. It returns only the stored ID pairings tagged
    /// AccountType.QuickBooksOnline.
    /// </summary>
    public class QuickBooksOnlineInvoiceProductHeaderPairRepositoryService : QuickBooksEntityHeaderPairRepositoryService<QuickBooksInvoiceProductHeaderPair>, IQuickBooksInvoiceProductHeaderPairRepositoryService
    {
        public QuickBooksOnlineInvoiceProductHeaderPairRepositoryService(IQuickBooksInvoiceProductHeaderPairDao objectDao) : base(objectDao)
        {
        }

        public override IList<QuickBooksInvoiceProductHeaderPair> LoadAllHeaderPairs()
        {
            // ToList turns the filtered sequence into a list so it can be returned as an IList.
            return LoadAllHeaderPairs(AccountType.QuickBooksOnline).ToList();
        }
    }
}
