using System;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Finds a company by id or by its exact name.
    /// </summary>
    public interface ICompanyDao
    {
        Company Get(Guid id);

        Company GetByName(string name);
    }
}
