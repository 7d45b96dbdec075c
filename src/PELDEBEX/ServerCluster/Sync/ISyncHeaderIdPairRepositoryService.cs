using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Stores the links of one kind of record.
    /// </summary>
    public interface ISyncHeaderIdPairRepositoryService<THeaderIdPair>
    {
        IList<THeaderIdPair> LoadAllHeaderPairs();

        THeaderIdPair Save(THeaderIdPair headerIdPair);

        THeaderIdPair Update(THeaderIdPair headerIdPair);

        void Delete(THeaderIdPair headerIdPair);
    }
}
