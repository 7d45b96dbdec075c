/*
 * Converts between QuickBooks Desktop job records and InfoFlo project aggregates, in both
 * directions. Inbound, the job's name and dates are copied, its customer is resolved to an InfoFlo
 * company or contact member, the "ProjectType" custom field becomes a project type id, and each
 * project-type customer mapping fills extension values. Outbound, a QuickBooks customer is chosen
 * from the project's members, the name and dates are copied, and the type name and mapped
 * extension values are written into the job's custom field dictionary, from which its custom
 * fields are rebuilt. Project types and meta fields are loaded lazily and cached per instance
 * until one of the two initialize methods clears them. The public overrides only delegate to the
 * two internal converters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksJobConverter : SyncEntityConvertService<string, ProjectLong, QuickBooksJob>,
        IQuickBooksJobConverter
    {
        /// <summary>
        /// The logger is created for the type that declares the static initializer, which is this
        /// class.
        /// </summary>
        private static readonly ILogger Logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IQuickBooksContactHeaderPairRepositoryService _quickBooksContactHeaderPairRepositoryService;
        private readonly IInfoFloCustomerService _infoFloCustomerService;
        private readonly IProjectMetaService _projectMetaService;
        private readonly IProjectTypeService _projectTypeService;
        private readonly IQuickBooksCustomerMappingDao _quickBooksCustomerMappingDao;
        private readonly ICustomMappingFieldServiceFactory _customFieldServiceFactory;
        /// <summary>
        /// Set in the constructor to a DateTimeSystem rather than injected, and used only to stamp
        /// ModifiedOn on inbound conversion.
        /// </summary>
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Null means "not loaded yet"; the getters below fill these caches on first use.
        /// </summary>
        private IList<ProjectType> _projectTypes;
        private IList<ProjectMeta> _projectMetaFields;

        public QuickBooksJobConverter(IQuickBooksContactHeaderPairRepositoryService quickBooksContactHeaderPairRepositoryService,
            IInfoFloCustomerService infoFloCustomerService,
            IProjectMetaService projectMetaService,
            IProjectTypeService projectTypeService,
            IQuickBooksCustomerMappingDao quickBooksCustomerMappingDao,
            ICustomMappingFieldServiceFactory customMappingFieldServiceFactory)
        {
            _quickBooksContactHeaderPairRepositoryService = quickBooksContactHeaderPairRepositoryService;
            _infoFloCustomerService = infoFloCustomerService;
            _projectMetaService = projectMetaService;
            _projectTypeService = projectTypeService;
            _quickBooksCustomerMappingDao = quickBooksCustomerMappingDao;
            _customFieldServiceFactory = customMappingFieldServiceFactory;
            _dateTime = new DateTimeSystem();
        }

        /// <summary>
        /// Clears both caches, so the next conversion reloads project types and meta fields from
        /// their services.
        /// </summary>
        public void InitService(SyncConfig config)
        {
            _projectTypes = null;
            _projectMetaFields = null;
        }

        /// <summary>
        /// Loads the types once and caches them. A null result from the service is replaced by an
        /// empty list, so the load is not retried and callers can enumerate without null checks.
        /// </summary>
        private IList<ProjectType> GetProjectTypes()
        {
            if (_projectTypes == null)
            {
                _projectTypes = _projectTypeService.LoadAll();
                if (_projectTypes == null)
                {
                    _projectTypes = new List<ProjectType>();
                }
            }
            return _projectTypes;
        }

        /// <summary>
        /// Same lazy pattern as GetProjectTypes: a null load becomes an empty list, which is
        /// cached.
        /// </summary>
        private IList<ProjectMeta> GetProjectMetaFields()
        {
            if (_projectMetaFields == null)
            {
                _projectMetaFields = _projectMetaService.LoadAll(false);
                if(_projectMetaFields == null)
                {
                    _projectMetaFields = new List<ProjectMeta>();
                }
            }
            return _projectMetaFields;
        }

        internal ProjectLong ConvertFromQuickBooksToInfoFlo(QuickBooksJob quickBooksJob, ProjectLong projectLong = null)
        {
            if (quickBooksJob?.Entity == null)
            {
                var error = "and quickBooksJob cannot be null";
                Logger.LogError(GetType().Name + " error : " + error);
                throw new ApplicationException(error);
            }

            // The user from the context header is the owner and creator of a newly built project
            // and the modifier of every converted one.
            var userId = ContextHeader.GetHeader<Guid>("UserId");

            // With no existing project, a new one is built. CreatedOn comes from the job's
            // Timestamp, not from the clock.
            if (projectLong == null)
            {
                projectLong = new ProjectLong
                {
                    Project = new Entity.Project
                    {
                        OwnerId = userId,
                        CreatedOn = quickBooksJob.Timestamp,
                        CreatedBy = userId
                    },
                    OwnerEntity = new Object.Entity(EntityType.Project, userId)
                };

            }
            // An existing project may have null collections. They are created here so the member
            // Contains/Add calls and the extension writes below have a target.
            if (projectLong.BusinessEntities == null)
            {
                projectLong.BusinessEntities = new List<Object.Entity>();
            }
            if (projectLong.MemberEntities == null)
            {
                projectLong.MemberEntities = new List<Object.Entity>();
            }
            if (projectLong.Extension == null)
            {
                projectLong.Extension = new ProjectExtension();
            }

            var quickBooksJobAgent = quickBooksJob.Entity;
            projectLong.Project.Name = quickBooksJobAgent.JobName;
            // Dates are overwritten only when the job has them, so a job without a start or end
            // date leaves the project's current values in place.
            if(quickBooksJobAgent.StartDate.HasValue)
            {
                projectLong.Project.StartDate = quickBooksJobAgent.StartDate.Value;
            }
            if(quickBooksJobAgent.ProjectedEndDate.HasValue)
            {
                projectLong.Project.DueDate = quickBooksJobAgent.ProjectedEndDate.Value;
            }
            // Guid.Empty means the QuickBooks customer has no InfoFlo pairing, and no member is
            // added then. Customers of type Undefined are skipped as well. Existing members are
            // never removed here; a matching entity is only added when Contains finds no equal
            // one.
            var customerId = _quickBooksContactHeaderPairRepositoryService.GetInfoFloId(quickBooksJobAgent.CustomerId, AccountType.QuickBooksDesktop);
            if (customerId != Guid.Empty)
            {
                var customer = _infoFloCustomerService.Get(customerId);
                if (customer != null && customer.CustomerType != CustomerType.Undefined)
                {
                    if(customer.CustomerType == CustomerType.Company)
                    {
                        var projectCompanyEntity = new Object.Entity(EntityType.Company, customer.Company.Company.Id);
                        if (!projectLong.MemberEntities.Contains(projectCompanyEntity))
                        {
                            projectLong.MemberEntities.Add(projectCompanyEntity);
                        }
                    }
                    else if(customer.CustomerType == CustomerType.Contact){
                        var projectIndividualEntity = new Object.Entity(EntityType.Contact, customer.Contact.Contact.Id);
                        if (!projectLong.MemberEntities.Contains(projectIndividualEntity))
                        {
                            projectLong.MemberEntities.Add(projectIndividualEntity);
                        }
                    }
                }
            }
            
            // ModifiedOn uses the UTC clock, unlike CreatedOn.
            projectLong.Project.ModifiedBy = userId;
            projectLong.Project.ModifiedOn = _dateTime.UtcNow;


            var projectMetaFields = GetProjectMetaFields();
            var customFieldAgentDictionary = QuickBooksCustomFieldAgentHelper.ConvertToDictionary(quickBooksJobAgent.CustomFieldAgent);

            // The dictionary is copied with OrdinalIgnoreCase, so the "ProjectType" lookup and the
            // mapping FieldName lookups below ignore case.
            customFieldAgentDictionary = new Dictionary<string, string>(customFieldAgentDictionary, StringComparer.OrdinalIgnoreCase);


            //Mapping of project type
            if (customFieldAgentDictionary.TryGetValue("ProjectType", out var projectTypeName))
            {
                // A present but blank ProjectType clears the type, as a missing key does. A name
                // with no matching type is only logged, and the project keeps its current TypeId.
                if (string.IsNullOrWhiteSpace(projectTypeName))
                {
                    projectLong.Project.TypeId = Guid.Empty;
                }
                else
                {
                    var projectType = GetProjectTypes().FirstOrDefault(m => StringUtils.EqualsInvariant(m.Name, projectTypeName));
                    if (projectType == null)
                    {
                        Logger.LogError(GetType().Name + " error : project type " + projectTypeName + " not found in QB, the project type cannot be mapped to InfoFlo");
                    }
                    else
                    {
                        projectLong.Project.TypeId = projectType.Id;
                    }
                }
            }
            else
            {
                projectLong.Project.TypeId = Guid.Empty;
            }


            // All customer mappings are read on every call, and only those of type Project are
            // applied.
            var projectMappingCustomerFields = _quickBooksCustomerMappingDao.Get().Where(m => m.MappingType == CustomerMappingType.Project).ToList();


            foreach (var projectMappingCustomerField in projectMappingCustomerFields)
            {
                // The second argument reads the external value: the custom field named by the
                // mapping, or null when it is absent. The third writes that value into the
                // project's extensions. Both lambdas ignore their first parameter and work on the
                // captured dictionary and projectLong.
                var fieldService = _customFieldServiceFactory.CreateCustomMappingFieldService(
                    null,
                    (jobAgent,property) => 
                    {
                        if(customFieldAgentDictionary.TryGetValue(property.FieldName, out var value))
                        {
                            return value;
                        }
                        else
                        {
                            return null;
                        }
                    },
                    (project, property, value) =>
                    {
                        // The meta field is matched by Description against the mapping's
                        // FieldName, with a current-culture case-insensitive compare.
                        // SingleOrDefault throws if two meta fields share a description, and a
                        // mapping with no meta field is skipped.
                        var projectMeta = projectMetaFields.SingleOrDefault(e => string.Equals(e.Description, property.FieldName, StringComparison.CurrentCultureIgnoreCase));
                        if (projectMeta == null)
                        {
                            return;
                        }

                        // Picklist values are stored as a one-element list of strings. For
                        // example, "Blue" becomes ["Blue"]. A null value stores null, clearing the
                        // picklist.
                        if (projectMeta.DataType == DataType.Picklist)
                        {
                            if (value != null)
                            {
                                IList<string> values = new List<string> { value.ToString() };
                                projectLong.Extension.Extensions[projectMeta.Name] = values;
                            }
                            else
                            {
                                projectLong.Extension.Extensions[projectMeta.Name] = null;
                            }
                        }
                        else
                        {
                            // Non-picklist values are stored as received, including null.
                            projectLong.Extension.Extensions[projectMeta.Name] = value;
                        }
                    },
                    null);

                fieldService.TranslateFromExternalToInfoFlo(quickBooksJobAgent, projectLong.Project, projectMappingCustomerField);

            }


            // Nothing in this method assigns TicketId directly, so it has to be set on the passed
            // project already or be set during the mapping step. Otherwise the call throws after
            // the project has already been modified.
            if (string.IsNullOrWhiteSpace(projectLong.Project.TicketId))
            {
                var error = "cannot get job no on Job " + quickBooksJob.Entity.JobName + " from quickbooks client";
                Logger.LogError(GetType().Name + " error : " + error);
                throw new ApplicationException(error);
            }

            return projectLong;
        }


        internal QuickBooksJob ConvertFromInfoFloToQuickBooks(ProjectLong projectLong, QuickBooksJob quickBooksJob = null)
        {
            if (projectLong?.Project == null)
            {
                var error = "projectLong or projectLong.Project cannot be null";
                Logger.LogError(GetType().Name + " error : " + error);
                throw new ApplicationException(error);
            }

            if (quickBooksJob == null)
            {
                quickBooksJob = new QuickBooksJob();
            }
            // The job's Entity is read and written in place, so every change below lands on the
            // returned quickBooksJob.
            var jobAgent = quickBooksJob.Entity;

            // A project without a member list has no members, as on the inbound path.
            var memberEntities = projectLong.MemberEntities ?? new List<Object.Entity>();
            // Contacts and companies are kept apart, because contacts are tried first when a
            // customer is chosen.
            var individualEntities = memberEntities.Where(e => e.EntityType == EntityType.Contact).ToList();
            var companyEntities = memberEntities.Where(e => e.EntityType == EntityType.Company).ToList();

            // An existing customer is kept only if it pairs with an InfoFlo id that is still among
            // the project's contact or company members. Otherwise it is cleared and chosen again
            // below.
            if (!string.IsNullOrWhiteSpace(jobAgent.CustomerId))
            {
                var projectCustomerId = _quickBooksContactHeaderPairRepositoryService.GetInfoFloId(jobAgent.CustomerId, AccountType.QuickBooksDesktop);
                if (projectCustomerId == Guid.Empty)
                {
                    jobAgent.CustomerId = null;
                }
                else if (!individualEntities.Any(m => m.Id == projectCustomerId) && !companyEntities.Any(m => m.Id == projectCustomerId))
                {
                    jobAgent.CustomerId = null;
                }

            }

            // The customer is the first contact that has a QuickBooks id, or else the first
            // company that has one. For example, if contacts A (unpaired) and B (paired) exist,
            // B's id is used and the companies are never checked. If nothing pairs, the call
            // throws.
            if (string.IsNullOrWhiteSpace(jobAgent.CustomerId))
            {
                string customerId = null;
                foreach (var individualMember in individualEntities)
                {
                    customerId = _quickBooksContactHeaderPairRepositoryService.GetExternalId(individualMember.Id, AccountType.QuickBooksDesktop);
                    if (!string.IsNullOrWhiteSpace(customerId))
                    {
                        break;
                    }
                }

                if (string.IsNullOrWhiteSpace(customerId))
                {
                    foreach (var companyMember in companyEntities)
                    {
                        customerId = _quickBooksContactHeaderPairRepositoryService.GetExternalId(companyMember.Id, AccountType.QuickBooksDesktop);
                        if (!string.IsNullOrWhiteSpace(customerId))
                        {
                            break;
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(customerId))
                {
                    var error = "cannot find any individual/company in row " + projectLong.Project?.Name + " with quickbooks header";
                    Logger.LogError(GetType().Name + " error : " + error);
                    throw new ApplicationException(error);
                }
                jobAgent.CustomerId = customerId;

            }


            jobAgent.JobName = projectLong.Project.Name;
            // Dates not later than 1 January 1971 count as unset, so a default DateTime is never
            // sent and the job keeps its previous dates.
            if (projectLong.Project.StartDate > new DateTime(1971, 1, 1))
            {
                jobAgent.StartDate = projectLong.Project.StartDate;
            }
            if (projectLong.Project.DueDate > new DateTime(1971, 1, 1))
            {
                jobAgent.ProjectedEndDate = projectLong.Project.DueDate;
            }

            //Mapping of custom fields
            var customFieldAgentDictionary = QuickBooksCustomFieldAgentHelper.ConvertToDictionary(jobAgent.CustomFieldAgent);

            var projectMetaFields = GetProjectMetaFields();
            //Mapping of project type 
            var projectTypeId = projectLong.Project.TypeId;
            // An empty TypeId clears ProjectType. An id not found among the loaded types is logged
            // and leaves the existing ProjectType value unchanged.
            if (projectTypeId != Guid.Empty)
            {
                var projectType = GetProjectTypes().FirstOrDefault(m => m.Id == projectTypeId);
                if (projectType == null)
                {
                    Logger.LogError(GetType().Name + " error : project type in project " + projectLong.Project.Name + " cannot be found");
                }
                else
                {

                    customFieldAgentDictionary["ProjectType"] = projectType.Name;
                }

            }
            else
            {
                customFieldAgentDictionary["ProjectType"] = null;
            }


            var projectMappingCustomerFields = _quickBooksCustomerMappingDao.Get().Where(m => m.MappingType == CustomerMappingType.Project).ToList();


            foreach (var projectMappingCustomerField in projectMappingCustomerFields)
            {
                // The roles are reversed from the inbound path. The first lambda reads the InfoFlo
                // extension value, and the fourth stores it as a string in the custom field
                // dictionary under the mapping's FieldName.
                var fieldService = _customFieldServiceFactory.CreateCustomMappingFieldService(
                    (project, property) =>
                    {
                        var projectMeta = projectMetaFields.SingleOrDefault(e => string.Equals(e.Description, property.FieldName, StringComparison.CurrentCultureIgnoreCase));
                        if (projectMeta == null)
                        {
                            return null;
                        }
                        // For a picklist only the first element is returned, so any further
                        // selections are not sent.
                        if (projectMeta.DataType == DataType.Picklist)
                        {
                            //Only support getting one value in list.
                            var projectValue = projectLong.Extension?.Extensions?[projectMeta.Name] as IList<string>;
                            return projectValue?[0];
                        }
                        else
                        {
                            var projectValue = projectLong.Extension?.Extensions?[projectMeta.Name];
                            return projectValue?.ToString();
                        }

                    },
                    null,
                    null,
                    (quickBooksJobAgent, property, value) =>
                    {
                        customFieldAgentDictionary[property.FieldName] = value?.ToString();
                    });

                fieldService.TranslateFromInfoFloToExternal(projectLong.Project, jobAgent, projectMappingCustomerField);


            }


            // Values written by the mappings reach the job only here, when the custom field agent
            // is rebuilt from the dictionary.
            jobAgent.CustomFieldAgent = QuickBooksCustomFieldAgentHelper.InitByDictionary(customFieldAgentDictionary);


            return quickBooksJob;
        }

        #region ISyncEntityConvertService implementation

        /// <summary>
        /// Only the project type cache is cleared here; the cached meta fields stay until
        /// InitService runs.
        /// </summary>
        public override void Initialize(SyncConfig syncConfig)
        {
            _projectTypes = null;
        }

        /// <summary>
        /// syncConfig is not used; conversion depends only on the two entities and the injected
        /// services.
        /// </summary>
        public override ProjectLong ConvertExternalToInfoFlo(SyncConfig syncConfig, QuickBooksJob externalEntity, ProjectLong infoFloEntity = null)
        {
            return ConvertFromQuickBooksToInfoFlo(externalEntity, infoFloEntity);
        }

        public override QuickBooksJob ConvertInfoFloToExternal(SyncConfig syncConfig, ProjectLong infoFloEntity, QuickBooksJob externalEntity = null)
        {
            return ConvertFromInfoFloToQuickBooks(infoFloEntity, externalEntity);
        }

        #endregion

    }
}
