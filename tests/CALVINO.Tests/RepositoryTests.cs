/*
 * Exercises the SQLite repositories against a freshly migrated database. The tests insert models
 * built by two helpers, each with new Guids. They then read the models back through the query
 * methods and check pruning with DeleteAllExceptAsync. The expected orderings show how reads sort
 * names. The favourite and attachment cases show how rows in other tables affect what container
 * and document queries return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Repositories;
using Xunit;

namespace CALVINO.Tests
{
    public class RepositoryTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// database.
        /// </summary>
        readonly SqliteProvider _provider = TestData.NewUserDatabase();

        public RepositoryTests()
        {
            // Migrating here creates the tables the repositories need before any test body runs.
            new SqliteMigrator().MigrateOrCreate(_provider);
        }

        /// <summary>
        /// Each call gets a new ID. The date is fixed, so stored and read values can be compared.
        /// </summary>
        static ContainerModel Container(Guid parent, string name, ContainerType type) =>
            new ContainerModel { ID = Guid.NewGuid(), ParentContainerID = parent, Name = name, ContainerType = type, DateCreated = new DateTime(2024, 3, 14) };

        static DocumentSummaryModel Document(Guid parent, string name) =>
            new DocumentSummaryModel { ID = Guid.NewGuid(), ParentID = parent, Name = name, RevisionID = Guid.NewGuid(), FileID = Guid.NewGuid(), Status = "Approved", DateModified = new DateTime(2024, 3, 15, 10, 30, 0) };

        [Fact]
        public async Task ContainersAreStoredWithTheirTreeAndFavourites()
        {
            var containers = new ContainerRepository(_provider);
            var favourites = new FavouriteRepository(_provider);
            // The root itself is never inserted. That is why the ancestor list below starts at
            // Acme.
            var root = new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");
            var enterprise = Container(root, "Acme", ContainerType.Enterprise);
            var site = Container(enterprise.ID, "North", ContainerType.Site);
            var project = Container(site.ID, "bridge", ContainerType.Project);
            var other = Container(site.ID, "Alpha", ContainerType.Project);
            // Containers are inserted top-down: enterprise, site, then two projects under the
            // site.
            foreach (var c in new[] { enterprise, site, project, other })
                await containers.InsertOrUpdateAsync(c);

            // The favourite is keyed by ContainerId, which DeleteAsync uses below, and it carries
            // its own copies of the names.
            await favourites.InsertOrUpdateAsync(new FavouriteModel { ContainerId = project.ID, ContainerName = "bridge", SiteName = "North", IconType = ContainerType.Project });

            var children = await containers.GetChildContainersAsync(site.ID);
            // Alpha comes first although it was inserted after bridge, so children come back
            // sorted by name, not in insertion order.
            Assert.Equal(new[] { "Alpha", "bridge" }, children.Select(x => x.Name));
            // The container was inserted without IsFavourite set. It reads back as true because of
            // the favourite row added above.
            Assert.True(children[1].IsFavourite);
            Assert.Equal(ContainerType.Project, children[1].ContainerType);
            // Ancestors come root-first and end with the container itself: enterprise, site,
            // project.
            Assert.Equal(new[] { "Acme", "North", "bridge" }, (await containers.GetContainerAncestors(project.ID)).Select(x => x.Name));

            var stored = Assert.Single(await favourites.GetFavourites());
            Assert.Equal(project.ID, stored.ContainerId);
            Assert.Equal("North", stored.SiteName);
            await favourites.DeleteAsync(project.ID);
            Assert.Empty(await favourites.GetFavourites());

            // Among the site's children only the listed IDs are kept, so project is removed and
            // Alpha remains.
            await containers.DeleteAllExceptAsync(site.ID, new List<Guid> { other.ID });
            Assert.Equal(new[] { "Alpha" }, (await containers.GetChildContainersAsync(site.ID)).Select(x => x.Name));
            // A removed container reads as null rather than throwing.
            Assert.Null(await containers.GetContainer(project.ID));
        }

        [Fact]
        public async Task DocumentsAndAttachmentsAreStoredPerContainer()
        {
            var documents = new DocumentSummaryRepository(_provider);
            var attachments = new AttachmentSummaryRepository(_provider);
            var folder = Guid.NewGuid();
            var vc = Guid.NewGuid();
            var plan = Document(folder, "plan");
            var report = Document(folder, "Report");
            // Report is inserted before plan, so the order read back comes from sorting, not
            // insertion.
            await documents.InsertOrUpdateAsync(report);
            await documents.InsertOrUpdateAsync(plan);

            var read = (await documents.GetDocumentsByContainerAsync(folder)).ToList();
            // Ordinal order would put "Report" ('R' = 82) before "plan" ('p' = 112). Getting plan
            // first shows that names sort case-insensitively.
            Assert.Equal(new[] { "plan", "Report" }, read.Select(x => x.Name));
            Assert.Equal("Approved", read[0].Status);
            // DateModified, including the time of day, must come back unchanged.
            Assert.Equal(plan.DateModified, read[0].DateModified);
            Assert.Equal(plan.FileID, (await documents.GetDocumentByDocumentIDAsync(plan.ID)).FileID);

            // A VC lists documents through attachment rows; the same item revision is linked once.
            var link = new AttachmentSummaryModel { AttachmentId = Guid.NewGuid(), SourceHeaderId = vc, ItemHeaderId = report.ID, ItemRevisionId = report.RevisionID };
            await attachments.InsertOrUpdateAsync(link);
            // This second row has its own AttachmentId but the same item revision, so the single
            // result below shows that duplicates are collapsed.
            await attachments.InsertOrUpdateAsync(new AttachmentSummaryModel { AttachmentId = Guid.NewGuid(), SourceHeaderId = vc, ItemHeaderId = report.ID, ItemRevisionId = report.RevisionID });
            var inVc = Assert.Single(await attachments.GetDocumentsByVCAsync(vc));
            // The result is the document summary reached through the attachment's ItemHeaderId,
            // not the attachment row.
            Assert.Equal(report.ID, inVc.ID);

            // An empty keep list removes every attachment under the VC.
            await attachments.DeleteAllExceptAsync(vc, new List<Guid>());
            Assert.Empty(await attachments.GetDocumentsByVCAsync(vc));
            // Only report is kept under the folder, so plan no longer reads back.
            await documents.DeleteAllExceptAsync(folder, new List<Guid> { report.ID });
            Assert.Null(await documents.GetDocumentByDocumentIDAsync(plan.ID));
        }

        [Fact]
        public async Task UserProfileIsSavedAndUpdatedByUserId()
        {
            var profiles = new UserProfileRepository(_provider);
            await profiles.SaveAsync(new UserProfileModel { UserID = "sub-1", Name = "Ann", AccessToken = "old", IdToken = "id-1" });

            // A profile built afresh for the same user replaces the stored values.
            await profiles.SaveAsync(new UserProfileModel { UserID = "sub-1", Name = "Ann", AccessToken = "new", IdToken = "id-2" });

            // Both saves used UserID "sub-1", so this lookup finds the one stored profile with the
            // second save's values.
            var stored = await profiles.GetByUserIdAsync("sub-1");
            Assert.Equal("new", stored.AccessToken);
            Assert.Equal("id-2", stored.IdToken);
            // An unknown user id reads as null.
            Assert.Null(await profiles.GetByUserIdAsync("sub-2"));
        }
    }
}
