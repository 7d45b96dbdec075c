using System;
using PELDEBEX.ServerCluster.Client;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads and writes companies.
    /// </summary>
    public interface ICompanyService
    {
        /// <summary>
        /// The company, or null when it is unknown or deleted.
        /// </summary>
        CompanyLong Get(Guid id);

        CompanyLong Save(CompanyLong companyLong, bool replicationMode = false);

        CompanyLong Update(CompanyLong companyLong);

        void Delete(Guid id);
    }
}
