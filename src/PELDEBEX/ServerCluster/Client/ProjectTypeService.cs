/*
 * Reads every stored project type through the injected DAO; nothing is cached between calls.
 */
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// The stored project types.
    /// </summary>
    public class ProjectTypeService : IProjectTypeService
    {
        private readonly IObjectDao<ProjectType> _projectTypeDao;

        public ProjectTypeService(IObjectDao<ProjectType> projectTypeDao)
        {
            _projectTypeDao = projectTypeDao;
        }

        public IList<ProjectType> LoadAll()
        {
            // Copies the whole query into a new list, with no filter or order.
            return _projectTypeDao.GetQuery().ToList();
        }
    }
}
