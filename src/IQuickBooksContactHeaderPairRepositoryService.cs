/*
 * Declares the links between server customer ids (Guid) and QuickBooks customer ids (string).
 * Every lookup here also takes an AccountType, so an id is linked separately for each edition.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored links of server contacts and companies with QuickBooks customers, of one edition.
    /// </summary>
    public interface IQuickBooksContactHeaderPairRepositoryService : ISyncHeaderIdPairRepositoryService<QuickBooksContactHeaderPair>
    {
        IList<QuickBooksContactHeaderPair> LoadAllHeaderPairs(AccountType accountType);

        /// <summary>
        /// Translates a QuickBooks id into its linked server id for that edition.
        /// </summary>
        Guid GetInfoFloId(string externalId, AccountType accountType);

        string GetExternalId(Guid infoFloId, AccountType accountType);

        (IList<QuickBooksContactHeaderPair> deltaHeaderPairs, IList<Guid> removedExternalIds) SaveOrUpdate(QuickBooksContactHeaderPair quickBooksContactHeaderPair, bool isInfoFloRemoved, bool isExternalRemoved);

        /// <summary>
        /// Takes the owner, the server ids merged away and the one id they merge into.
        /// </summary>
        void MergeContact(Guid ownerId, IList<Guid> mergeInfoFloIds, Guid mergeToInfoFloId);
    }
}
