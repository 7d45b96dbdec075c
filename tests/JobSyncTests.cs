/*
 * Tests the project step of a QuickBooks Desktop sync by seeding jobs into the agent's record
 * store or projects into the server store, running Sync, and reading results back through the job
 * header-pair links. The constructor builds a composition over a temp database, the agent, an
 * account with project sync on in both directions, one contact linked to customer "C1", and a
 * mapping for the JobNo and Region custom fields. Sync sets the sender account header, builds the
 * project sync parameters and runs the entity sync. Progress reads the messages those runs
 * recorded. Dispose closes the agent before removing the folder it lives in.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The project step of a QuickBooks Desktop account, run as QuickBooksDesktopSyncService runs it,
    /// against the Desktop agent stand-in, for a customer linked as the customer step links it.
    /// </summary>
    public class JobSyncTests : IDisposable
    {
        /// <summary>
        /// Holds the database file, the data folder and the agent folder, so each test instance
        /// works on its own files.
        /// </summary>
        private readonly TempFolder _temp = new TempFolder();
        private readonly QuickBooksComposition _qb;
        private readonly DesktopAgent _agent;
        /// <summary>
        /// One progress service serves every Sync call in a test, so Progress returns the messages
        /// of all runs made so far in that test.
        /// </summary>
        private readonly QuickBooksSyncProgressService _progress = new QuickBooksSyncProgressService();
        private readonly Guid _ownerId = Guid.NewGuid();
        private readonly Guid _contactId;
        private readonly QuickBooksDesktopAccount _account;

        public JobSyncTests()
        {
            _qb = new QuickBooksComposition(new NameValueCollection { ["DatabaseFile"] = _temp.File("store.db"), ["DataFolder"] = _temp.File("data") });
            _agent = new DesktopAgent(_temp.File("agent"));
            // All four add and update flags are on, so a single Sync both posts server projects as
            // jobs and pulls jobs in as projects.
            _account = _agent.SaveAccount(_ownerId, new QuickBooksAccountConfig
            {
                ProjectSyncConfig = new AccountSyncConfig
                {
                    IsEnabled = true, IsSyncAddFromInfoFlo = true, IsSyncUpdateFromInfoFlo = true,
                    IsSyncAddFromExternal = true, IsSyncUpdateFromExternal = true
                }
            });
            // The contact is linked to customer "C1" with a Synced pair, which lets a job with
            // customer "C1" resolve to this contact and a project with this member be posted with
            // customer "C1".
            _contactId = _qb.ContactService.Save(new ContactLong { Contact = new PELDEBEX.ServerCluster.Entity.Contact { FirstName = "Ann", LastName = "Lee", OwnerId = _ownerId } }, false).Id;
            _qb.DesktopContactHeaderPairRepositoryService.Save(new QuickBooksContactHeaderPair
            {
                InfoFloId = _contactId, ExternalId = "C1", AccountType = AccountType.QuickBooksDesktop, HeaderPairState = HeaderPairState.Synced
            });
            // The job number and a region custom field are mapped to the project's ticket id and its region field.
            new ObjectDao<ProjectMeta>().Save(new ProjectMeta { Name = "region", Description = "Region" });
            // Each loop pass adds one mapping row from a tuple of QuickBooks field, server field
            // and server property: JobNo goes to the built-in TicketId property and Region goes to
            // the custom field "Region".
            var mapping = new QuickBooksCustomerMapping { MappingType = CustomerMappingType.Project };
            foreach (var (books, server, field) in new[] { ("JobNo", "TicketId", new FieldProperty { FieldPropertyName = "TicketId" }),
                ("Region", "Region", new FieldProperty { FieldName = "Region", IsCustomField = true }) })
            {
                mapping.QuickBooksFieldPropertyDictionary[books] = new FieldProperty { FieldName = books, IsCustomField = true };
                mapping.InfoFloFieldPropertyDictionary[server] = field;
                // The pattern "^(.*)$" matches the whole value, and the braces name the field on
                // each side, so values are copied unchanged in both directions.
                mapping.QuickBooksFieldMappingDictionary[books] = new QuickBooksFieldMapping
                {
                    QuickBooksValues = "{" + books + "}", InfoFloProperties = "{" + server + "}", InfoFloDataFormat = "^(.*)$",
                    InfoFloValues = "{" + server + "}", QuickBooksProperties = "{" + books + "}", QuickBooksDataFormat = "^(.*)$"
                };
            }
            _qb.QuickBooksCustomerMappingDao.SaveOrUpdate(new[] { mapping });
        }

        public void Dispose()
        {
            _agent.Dispose();
            _temp.Dispose();
        }

        private void Sync(AccountBase account = null)
        {
            account ??= _account;
            // The header carries the account owner's id and is set before the parameters are built
            // and the sync runs.
            ContextHeader.AddHeader(HeaderConstant.SenderAccountIdString, account.OwnerId);
            QuickBooksSyncParam param = _qb.QuickBooksSyncParamProvider.GetQuickBooksProjectSyncParam(_qb.DesktopJobSyncService);
            _qb.QuickBooksEntitySyncService.Sync(account, _qb.DesktopConfigProvider, param, _progress);
        }

        private IList<AsyncRequestProgress> Progress() => _progress.GetProgressList(0).Item2;

        /// <summary>
        /// Removing any record with the same Id before adding means a second call with "J1"
        /// replaces that job, and ModifiedOn is set to now each time; ToDictionary throws on a
        /// repeated field name.
        /// </summary>
        private void PutJob(string id, string customerId, string name, DateTime? start = null, DateTime? due = null, params (string, string)[] fields)
        {
            var job = JObject.FromObject(new
            {
                Id = id, CustomerId = customerId, JobName = name, StartDate = start, ProjectedEndDate = due, ModifiedOn = DateTime.UtcNow,
                CustomFieldAgent = new { CustomFieldDictionary = fields.ToDictionary(f => f.Item1, f => f.Item2) }
            });
            _agent.Store.Records("Job", list => { list.RemoveAll(r => (string)r["Id"] == id); list.Add(job); return 0; });
        }

        /// <summary>
        /// Goes from the project id to the job id through the header pair, so Single throws if the
        /// project was never linked or the store does not hold exactly one matching job.
        /// </summary>
        private JObject Job(Guid projectId)
        {
            string id = _qb.DesktopJobHeaderPairRepositoryService.GetExternalId(projectId, AccountType.QuickBooksDesktop);
            return _agent.Store.Records("Job", list => list.Single(r => (string)r["Id"] == id));
        }

        private ProjectLong Project(string jobId) => _qb.ProjectService.Get(_qb.DesktopJobHeaderPairRepositoryService.GetInfoFloId(jobId, AccountType.QuickBooksDesktop));

        /// <summary>
        /// Every saved project gets TicketId "P-7", start date 1 March 2025 and region "South";
        /// with no contact ids the member list is empty.
        /// </summary>
        private ProjectLong SaveProject(string name, params Guid[] contactIds)
        {
            return _qb.ProjectService.Save(new ProjectLong
            {
                Project = new PELDEBEX.ServerCluster.Entity.Project { Name = name, TicketId = "P-7", OwnerId = _ownerId, StartDate = new DateTime(2025, 3, 1) },
                MemberEntities = contactIds.Select(id => new Entity(EntityType.Contact, id)).ToList(),
                Extension = new ProjectExtension { Extensions = { ["region"] = "South" } }
            }, true, false);
        }

        [Fact]
        public void DesktopJobArrivesAsProject_ChangesFollow()
        {
            // The job below sends "install" in lower case, and the assertion expects it to resolve
            // to this "Install" type.
            Guid installId = new ObjectDao<ProjectType>().Save(new ProjectType { Name = "Install" }).Id;
            PutJob("J1", "C1", "Roof", new DateTime(2025, 4, 1), new DateTime(2025, 5, 1), ("ProjectType", "install"), ("JobNo", "J-100"), ("Region", "North"));

            Sync();

            PELDEBEX.ServerCluster.Entity.Project project = Project("J1").Project;
            Assert.Equal(("Roof", new DateTime(2025, 4, 1), new DateTime(2025, 5, 1), installId, "J-100", _ownerId),
                (project.Name, project.StartDate, project.DueDate, project.TypeId, project.TicketId, project.OwnerId));
            Assert.Equal(new Entity(EntityType.Contact, _contactId), Project("J1").MemberEntities.Single());
            Assert.Equal("North", Project("J1").Extension.Extensions["region"]);

            // The second version has no dates and no ProjectType, and the test expects the type to
            // be cleared to Guid.Empty while the name and region follow.
            PutJob("J1", "C1", "Roof and gutters", null, null, ("JobNo", "J-100"), ("Region", "East"));
            Sync();

            Assert.Equal(("Roof and gutters", Guid.Empty, "East"), (Project("J1").Project.Name, Project("J1").Project.TypeId, Project("J1").Extension.Extensions["region"]));
            Assert.DoesNotContain(Progress(), p => p.Message.Contains("failed"));
        }

        [Fact]
        public void ServerProjectIsPostedAsJob_ChangesFollow_LongFieldsCutWhenSet()
        {
            // At 45 characters the name is posted in full while trimming is off.
            string longName = new string('n', 45);
            ProjectLong project = SaveProject(longName, _contactId);

            Sync();

            JObject job = Job(project.Id);
            Assert.Equal(("C1", longName, new DateTime(2025, 3, 1), "P-7", "South"),
                ((string)job["CustomerId"], (string)job["JobName"], (DateTime)job["StartDate"], (string)job["CustomFieldAgent"]["CustomFieldDictionary"]["JobNo"],
                    (string)job["CustomFieldAgent"]["CustomFieldDictionary"]["Region"]));

            // Trimming is switched on only after the first post. The changed name, 8 + 45 = 53
            // characters, is then expected cut to 41, and the 35-character region cut to 30.
            new ServerSettingDao().Save(new ServerSetting { SettingId = Constant.ServerSettingIdForCheckQuickBooksPOSTrimStrings, Value = "True" });
            project.Project.Name = "Changed " + longName;
            project.Extension.Extensions["region"] = new string('r', 35);
            // ModifiedOn is moved to now together with the edits before the update is saved.
            project.Project.ModifiedOn = DateTime.UtcNow;
            _qb.ProjectService.Update(project);
            Sync();

            job = Job(project.Id);
            Assert.Equal((("Changed " + longName).Substring(0, 41), new string('r', 30)),
                ((string)job["JobName"], (string)job["CustomFieldAgent"]["CustomFieldDictionary"]["Region"]));
        }

        [Fact]
        public void ProjectWithUnlinkedCustomerIsRefused_RunGoesOn()
        {
            // This contact gets no header pair, so no customer can be found for a project that has
            // it as member.
            Guid stranger = _qb.ContactService.Save(new ContactLong { Contact = new PELDEBEX.ServerCluster.Entity.Contact { FirstName = "Bo", OwnerId = _ownerId } }, false).Id;
            ProjectLong refused = SaveProject("Shed", stranger);
            ProjectLong posted = SaveProject("Porch", _contactId);
            ProjectLong bare = SaveProject("Bare");
            // Member entities are set to null before the update, so this project reaches the sync
            // with no members at all.
            bare.MemberEntities = null;
            _qb.ProjectService.Update(bare);
            // "C9" has no pair to any contact, so the project made from this job gets no member.
            PutJob("J2", "C9", "Fence", null, null, ("JobNo", "J-200"));

            Sync();

            // The refused project gets no job link, yet the run still posts "Porch" and pulls
            // "J2", as the assertions after it check.
            Assert.Null(_qb.DesktopJobHeaderPairRepositoryService.GetExternalId(refused.Id, AccountType.QuickBooksDesktop));
            Assert.Contains(Progress(), p => p.Message.StartsWith("Project AddFromInfoFlo failed: cannot find any individual/company in row Shed"));
            Assert.Contains(Progress(), p => p.Message.StartsWith("Project AddFromInfoFlo failed: cannot find any individual/company in row Bare"));
            Assert.Equal("Porch", (string)Job(posted.Id)["JobName"]);
            // A job's customer that is not linked is no member of the project it becomes.
            Assert.Empty(Project("J2").MemberEntities);
        }

        [Fact]
        public void OnlineAccountHasNoProjectStep()
        {
            // The online account reuses the Desktop account's owner and config, so only the
            // account type differs.
            var online = new ObjectDao<QuickBooksOnlineAccount>().Save(new QuickBooksOnlineAccount { OwnerId = _ownerId, Config = _account.Config });
            SaveProject("Porch", _contactId);

            Sync(online);

            // The run is expected to fail with one Failed progress entry and to create no job
            // header pairs.
            Assert.StartsWith("Sync Error:Not support account type.", Progress().Single(p => p.Status == AsyncRequestStatus.Failed).Message);
            Assert.Empty(_qb.DesktopJobHeaderPairRepositoryService.LoadAllHeaderPairs());
        }
    }
}
