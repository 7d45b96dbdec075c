using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Loads the company custom-field definitions.
    /// </summary>
    public interface ICompanyMetaService
    {
        IEnumerable<CompanyMeta> LoadAll();
    }
}
