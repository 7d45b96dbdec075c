/*
 * Wraps the company service and company DAO for QuickBooks sync, passing gets, saves, updates and
 * deletes straight through. Before a save or update it may attach a default category link. Save
 * and Update both call UpdateBusinessEntities first, then hand the company to the company service.
 * GetByName finds the company through the DAO and then reloads the full record by id through Get.
 */
using System;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class InfoFloCustomCompanyService : IInfoFloCustomCompanyService
    {
        private readonly ICompanyService _companyService;
        private readonly ICompanyDao _companyDao;

        public InfoFloCustomCompanyService(ICompanyService companyService, ICompanyDao companyDao)
        {
            _companyService = companyService;
            _companyDao = companyDao;
        }

        public CompanyLong Get(Guid companyId)
        {
            return _companyService.Get(companyId);
        }

        private void UpdateBusinessEntities(CompanyLong companyLong, Guid? categoryId)
        {
            // Null is folded into Guid.Empty so that one comparison covers both cases where no
            // category is given.
            categoryId ??= Guid.Empty;

            // BusinessEntities is read here without a null check, so the company must arrive with
            // a list. The Any test stops a second identical category link from being added on
            // repeated saves.
            if (categoryId != Guid.Empty && !companyLong.BusinessEntities.Any(e => e.EntityType == EntityType.Category && e.Id == categoryId))
            {
                companyLong.BusinessEntities.Add(new Object.Entity { Id = categoryId.Value, EntityType = EntityType.Category });
            }
        }

        public CompanyLong Save(CompanyLong companyLong, Guid? defaultCategoryId, bool replicationMode = false)
        {
            UpdateBusinessEntities(companyLong, defaultCategoryId);

            return _companyService.Save(companyLong, replicationMode);
        }

        public CompanyLong Update(CompanyLong companyLong, Guid? defaultCategoryId)
        {
            UpdateBusinessEntities(companyLong, defaultCategoryId);

            return _companyService.Update(companyLong);
        }

        public void Delete(Guid companyId)
        {
            _companyService.Delete(companyId);
        }

        [Spring.Transaction.Interceptor.Transaction(ReadOnly = true)]
        public CompanyLong GetByName(Guid userId, string companyName)
        {
            // Only the Id of the DAO result is used. Get then loads the full CompanyLong through
            // the company service.
            var company = _companyDao.GetByName(companyName);

            if (company == null)
            {
                return null;
            }

            return Get(company.Id);
        }
    }
}
