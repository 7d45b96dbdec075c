using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored companies, their lookups by id and name, and their sync headers.
    /// </summary>
    public class CompanyService : ICompanyService, ICompanyDao, ICompanySyncHeaderService
    {
        private readonly EntityStore<CompanyLong> _companies;

        public CompanyService(IObjectDao<CompanyLong> companyDao)
        {
            _companies = new EntityStore<CompanyLong>(companyDao, c => c.Company);
        }

        public CompanyLong Get(Guid id)
        {
            return _companies.Get(id);
        }

        Company ICompanyDao.Get(Guid id)
        {
            return Get(id);
        }

        /// <summary>
        /// The first company with exactly that name, whoever owns it.
        /// </summary>
        public Company GetByName(string name)
        {
            return _companies.All.FirstOrDefault(c => c.Company.CompanyName == name);
        }

        public CompanyLong Save(CompanyLong companyLong, bool replicationMode = false)
        {
            companyLong.Name = companyLong.Company.CompanyName;
            return _companies.Save(companyLong);
        }

        public CompanyLong Update(CompanyLong companyLong)
        {
            companyLong.Name = companyLong.Company.CompanyName;
            return _companies.Update(companyLong);
        }

        public void Delete(Guid id)
        {
            _companies.Delete(id);
        }

        /// <summary>
        /// The user's companies changed since the given time, deleted ones marked removed.
        /// </summary>
        public IDictionary<Guid, CompanySyncHeader> LoadAll(Guid userId, DateTime since)
        {
            return _companies.ChangedSince(since)
                .Where(c => c.Company.OwnerId == userId)
                .ToDictionary(c => c.Id, c => new CompanySyncHeader
                {
                    Id = c.Id,
                    IsRemoved = c.Company.IsRemoved,
                    LastUpdate = c.Company.ModifiedOn,
                    Name = c.Company.CompanyName
                });
        }
    }
}
