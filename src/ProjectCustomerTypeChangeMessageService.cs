/*
 * When a customer switches between contact and company, adds the new customer as a member entity
 * of every project linked to the old customer's entity of the other kind. A change to Company
 * looks up projects related to the old contact and adds the new company, and a change to Contact
 * looks up projects related to the old company and adds the new contact. Each project is loaded,
 * gets the member only when absent, and is saved only when it changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Object;
using Spring.Transaction.Interceptor;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class ProjectCustomerTypeChangeMessageService : ICustomerTypeChangeMessageService
    {
        private readonly IProjectService projectService;
        private readonly IEntityRelationService entityRelationService;

        public ProjectCustomerTypeChangeMessageService(IProjectService projectService, IEntityRelationService entityRelationService)
        {
            this.projectService = projectService;
            this.entityRelationService = entityRelationService;
        }


        /// <summary>
        /// All relation reads, project loads and updates in one call run inside a single
        /// transaction at repeatable-read isolation.
        /// </summary>
        [Transaction(IsolationLevel.RepeatableRead)]
        public void Invoke(CustomerTypeChangeMessage customerTypeChangeMessage)
        {
            if (customerTypeChangeMessage == null)
            {
                return;
            }

            if (customerTypeChangeMessage.NewCustomer == null ||
                customerTypeChangeMessage.OldCustomer == null)
            {
                return;
            }

            // Both the old contact and the old company are required, because which one is read
            // below depends on the new customer type.
            if (customerTypeChangeMessage.OldCustomer?.Contact == null ||
                customerTypeChangeMessage.OldCustomer?.Company == null)
            {
                return;
            }

            // Stays empty when the new type is neither Company nor Contact, so the loop then
            // touches no project.
            IList<Guid> projectIds = new List<Guid>();

            if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Company)
            {
                // The project side of each relation is taken from LeftId; for example, three
                // contact-to-project relations yield three project ids.
                projectIds = entityRelationService.
                    ListAllRelations(EntityType.Contact, customerTypeChangeMessage.OldCustomer.Contact.Contact.Id,
                    EntityType.Project, EntityRelationType.Project)
                    .Select(m => m.LeftId).ToList();
            }
            else if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Contact)
            {
                projectIds = entityRelationService.
                    ListAllRelations(EntityType.Company, customerTypeChangeMessage.OldCustomer.Company.Company.Id,
                    EntityType.Project, EntityRelationType.Project)
                    .Select(m => m.LeftId).ToList();

            }

            foreach (var projectId in projectIds)
            {
                var project = projectService.Get(projectId);

                if (project == null)
                {
                    continue;
                }

                bool needUpdate = false;
                // The member kind added is the new customer type, the opposite kind of the
                // relation that selected the project.
                if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Contact)
                {
                    if (project.MemberEntities == null)
                    {
                        project.MemberEntities = new List<Object.Entity>();
                    }

                    var memberEntity = new Object.Entity(EntityType.Contact, customerTypeChangeMessage.NewCustomer.Contact.Contact.Id);
                    // Duplicate detection relies on Entity equality, so a project already holding
                    // this member is left unchanged.
                    if (!project.MemberEntities.Contains(memberEntity))
                    {
                        needUpdate = true;
                        project.MemberEntities.Add(memberEntity);
                    }
                }
                else if (customerTypeChangeMessage.NewCustomer.CustomerType == CustomerType.Company)
                {
                    if (project.MemberEntities == null)
                    {
                        project.MemberEntities = new List<Object.Entity>();
                    }

                    var memberEntity = new Object.Entity(EntityType.Company, customerTypeChangeMessage.NewCustomer.Company.Company.Id);
                    if (!project.MemberEntities.Contains(memberEntity))
                    {
                        needUpdate = true;
                        project.MemberEntities.Add(memberEntity);
                    }
                }


                // Projects that already had the member are not written back.
                if (needUpdate)
                {
                    projectService.Update(project);
                }
            }
        }
    }
}
