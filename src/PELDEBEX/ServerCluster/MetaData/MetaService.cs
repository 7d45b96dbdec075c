using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// The stored custom-field definitions of contacts, companies and projects.
    /// </summary>
    public class MetaService : IContactMetaService, ICompanyMetaService, IProjectMetaService
    {
        private readonly IObjectDao<ContactMeta> _contactMetaDao;
        private readonly IObjectDao<CompanyMeta> _companyMetaDao;
        private readonly IObjectDao<ProjectMeta> _projectMetaDao;

        public MetaService(IObjectDao<ContactMeta> contactMetaDao, IObjectDao<CompanyMeta> companyMetaDao, IObjectDao<ProjectMeta> projectMetaDao)
        {
            _contactMetaDao = contactMetaDao;
            _companyMetaDao = companyMetaDao;
            _projectMetaDao = projectMetaDao;
        }

        IEnumerable<ContactMeta> IContactMetaService.LoadAll()
        {
            return _contactMetaDao.GetQuery().ToList();
        }

        IEnumerable<CompanyMeta> ICompanyMetaService.LoadAll()
        {
            return _companyMetaDao.GetQuery().ToList();
        }

        /// <summary>
        /// The flag's meaning is not shown by its one caller, which passes false; every definition
        /// is returned.
        /// </summary>
        public IList<ProjectMeta> LoadAll(bool flag)
        {
            return _projectMetaDao.GetQuery().ToList();
        }
    }
}
