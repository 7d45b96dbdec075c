/*
 * Declares the company-record calls the customer code relies on, keyed by company Guid.
 */
using System;
using PELDEBEX.ServerCluster.Client;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The company side of the customers.
    /// </summary>
    public interface IInfoFloCustomCompanyService
    {
        CompanyLong Get(Guid companyId);

        /// <summary>
        /// replicationMode is false unless the caller passes it.
        /// </summary>
        CompanyLong Save(CompanyLong companyLong, Guid? defaultCategoryId, bool replicationMode = false);

        CompanyLong Update(CompanyLong companyLong, Guid? defaultCategoryId);

        void Delete(Guid companyId);

        /// <summary>
        /// Looks up by the company name within one user's data.
        /// </summary>
        CompanyLong GetByName(Guid userId, string companyName);
    }
}
