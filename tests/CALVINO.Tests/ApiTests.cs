using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core;
using CALVINO.Core.Models;
using CALVINO.DataAccess;
using CALVINO.DataAccess.Services;
using CalvinoServer;
using Xunit;

namespace CALVINO.Tests
{
    /// <summary>The stand-in CALVINO server, started in-process on a free loopback port.</summary>
    public sealed class CalvinoServerFixture : IAsyncLifetime
    {
        /// <summary>
        /// A folder beside the test binaries that holds the server's data; DataFile reads from its
        /// "files" subfolder.
        /// </summary>
        public static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
        public Uri Address { get; private set; }

        public Task InitializeAsync()
        {
            // Binding to port 0 lets the operating system pick a free port. The listener is then
            // stopped so the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Start returns the address the server listens on, and NewContext points every context
            // at it.
            Address = CalvinoServerHost.Start(port, DataDir);
            return Task.CompletedTask;
        }

        /// <summary>
        /// xUnit calls this once, after the last test of the class.
        /// </summary>
        public Task DisposeAsync() => CalvinoServerHost.StopAsync();
    }

    public class ApiTests : IClassFixture<CalvinoServerFixture>
    {
        /// <summary>
        /// Enterprises report this id as their parent, as the containers test checks.
        /// </summary>
        static readonly Guid Root = new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");
        /// <summary>
        /// Ids of records in the server's data, built by G. Records of one kind share a head in
        /// these tests.
        /// </summary>
        static readonly Guid Northwind = G("10000000", 1), Harbor = G("10000000", 2), Project = G("30000000", 1);
        static readonly Guid Drawings = G("40000000", 1), TaskFolder = G("40000000", 2), TalkFolder = G("40000000", 3), ReviewPack = G("40000000", 4);
        static readonly Guid Plan = G("60000000", 1), PlanRevA = G("61000000", 1), PlanRevB = G("61000000", 2), Minutes = G("60000000", 3), MinutesRev = G("61000000", 4);
        static readonly Guid Dana = G("50000000", 1), Sam = G("50000000", 2);
        static readonly Guid Scaffold = G("90000000", 1), ScaffoldPost = G("91000000", 1), Pour = G("92000000", 1), PourPost = G("93000000", 1);
        /// <summary>
        /// Credentials of the user that every test signs in as.
        /// </summary>
        const string Username = "dana", Password = "Weltanex!1";
        static readonly CancellationToken None = CancellationToken.None;

        readonly CalvinoServerFixture _server;
        readonly CoreContext _context;

        /// <summary>
        /// Joins a head with a number padded to twelve digits. For example, G("10000000", 2) gives
        /// 10000000-0000-0000-0000-000000000002.
        /// </summary>
        static Guid G(string head, int n) => new Guid(head + "-0000-0000-0000-" + n.ToString("D12"));

        /// <summary>
        /// Reads a file straight from the server's data, so that downloads can be compared byte for
        /// byte.
        /// </summary>
        static byte[] DataFile(string name) => File.ReadAllBytes(Path.Combine(CalvinoServerFixture.DataDir, "files", name));

        public ApiTests(CalvinoServerFixture server)
        {
            _server = server;
            _context = NewContext();
            // Constructors cannot await, so sign-in blocks here. A wrong password does not throw
            // (the first test shows this), so a failed sign-in would surface only in later
            // assertions.
            _context.AuthenticateAsync(Username, Password, None).GetAwaiter().GetResult();
        }

        CoreContext NewContext()
        {
            // Points the new context's API service at the test server. The context is not signed
            // in until AuthenticateAsync succeeds.
            var context = new CoreContext();
            context.Services.APIService.ChangeServer(_server.Address);
            return context;
        }

        [Fact]
        public async Task Authenticate_with_good_and_wrong_password_and_only_issued_tokens_are_served()
        {
            Assert.True(_context.IsAuthenticated);
            Assert.Equal(Dana, _context.CurrentUser.ProfileId);
            // The host name comes from the loopback address the fixture started the server on.
            Assert.Equal("127.0.0.1", _context.Services.APIService.CurrentServerHostName);

            var wrong = NewContext();
            await wrong.AuthenticateAsync(Username, "not-the-password", None);
            Assert.False(wrong.IsAuthenticated);

            // A token the server never issued is refused, which the data service reports as no children.
            wrong.CurrentUser = new AuthenticationTokenModel { Token = "forged" };
            Assert.Empty(await new ContainerDataService(wrong.Services.APIService, wrong).EnterpriseContainersAsync(None));

            // The user profile calls: the sign-in server's address and the profile of the login.
            var profiles = new UserProfileService(null, _context.Services.APIService);
            var auth = await profiles.GetAuthLocationAsync();
            Assert.Equal(_server.Address.ToString().TrimEnd('/'), auth.AuthServiceUrl);
            Assert.Equal("WeltanexMobile", auth.ClientId);
            // CurrentUser.ID holds a GUID as a string, so it is parsed before the call.
            var profile = await profiles.GetProfileLoginAsync(new Guid(_context.CurrentUser.ID), _context.CurrentUser.Token);
            Assert.Equal(Dana, profile.ProfileID);
        }

        [Fact]
        public async Task A_call_the_server_never_answers_ends_when_cancelled()
        {
            // The listener is never accepted from, so the client connects but never gets a reply.
            // The call can only end by cancellation.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                var context = new CoreContext();
                context.Services.APIService.ChangeServer(new Uri("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/"));
                // The token source cancels itself after 200 ms.
                var call = context.Services.APIService.RetrieveDiscussionDetailsAsync(Pour, "token", new CancellationTokenSource(200).Token);
                // WhenAny returns whichever task finishes first. The call must finish before the
                // 10 s delay, so the 200 ms cancellation is what ended it.
                Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));
                // ThrowsAnyAsync also accepts subclasses such as TaskCanceledException.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => call);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public async Task Containers_enterprises_children_and_container()
        {
            var service = new ContainerDataService(_context.Services.APIService, _context);

            // "Closed Holdings" is listed by the server without SEE and is dropped.
            var enterprises = (await service.EnterpriseContainersAsync(None)).ToList();
            Assert.Equal(new[] { "Northwind Construction", "Harbor Estates" }, enterprises.Select(x => x.Name));
            Assert.All(enterprises, x => { Assert.Equal(Root, x.ParentContainerID); Assert.Equal(ContainerType.Enterprise, x.ContainerType); });

            var folders = (await service.ContainerChildrenAsync(Project, false, None)).ToList();
            // The project's children come in this order, one of each type. FullPath joins the
            // names from the enterprise down to the folder.
            Assert.Equal(new[] { ContainerType.DocumentFolder, ContainerType.TaskFolder, ContainerType.DiscussionFolder, ContainerType.DynamicVirtualContainer }, folders.Select(x => x.ContainerType));
            Assert.Equal("Northwind Construction/Riverside Site/Riverside Tower/Drawings", folders[0].FullPath);
            // With the flag set to true, the first enterprise yields eight containers.
            Assert.Equal(8, (await service.ContainerChildrenAsync(Northwind, true, None)).Count());

            var drawings = await service.ContainerAsync(Northwind, Drawings, None);
            Assert.Equal("Drawings", drawings.Name);
            Assert.Equal(Project, drawings.ParentContainerID);
            // The folder must allow content to be added, which the create tests below rely on.
            Assert.True(drawings.CanAddContent());
            // Asking for a container under an enterprise it does not belong to gives null, not an
            // exception.
            Assert.Null(await service.ContainerAsync(Harbor, Drawings, None));
        }

        [Fact]
        public async Task Containers_contents_search_and_inbox()
        {
            var service = new ContainerDataService(_context.Services.APIService, _context);

            var contents = await service.ContainerContents(Drawings, ContainerType.DocumentFolder, None);
            var plan = contents.Documents.Single(x => x.ID == Plan);
            // The documents come in server order. The plan reports its latest revision, B, with
            // that revision's id, extension and status.
            Assert.Equal(new[] { "Ground floor plan", "Site photo", "Meeting minutes" }, contents.Documents.Take(3).Select(x => x.Name));
            Assert.Equal(PlanRevB, plan.RevisionID);
            Assert.Equal("B", plan.RevisionRef);
            Assert.Equal("pdf", plan.Extension);
            Assert.Equal("For review", plan.Status);

            var tasks = await service.ContainerContents(TaskFolder, ContainerType.TaskFolder, None);
            Assert.Contains(tasks.Tasks, x => x.ID == Scaffold);

            var pack = await service.ContainerContents(ReviewPack, ContainerType.DynamicVirtualContainer, None);
            // The review pack holds attachments that point at two documents, and each attachment
            // names the pack as its source.
            Assert.Equal(new[] { Plan, G("60000000", 2) }, pack.Attachments.Select(x => x.ItemHeaderId));
            Assert.All(pack.Attachments, x => Assert.Equal(ReviewPack, x.SourceHeaderId));

            // "scaffold" is in the task's name and in the minutes' description.
            var found = (await service.SearchAsync(Northwind, "scaffold", None)).ToList();
            // Both sides are sorted, so the order of the search results is not pinned.
            Assert.Equal(new[] { Minutes, Scaffold }.OrderBy(x => x), found.Select(x => x.ID).OrderBy(x => x));
            // With searchDescription false, only names are matched, so the minutes drop out.
            Assert.Equal(new[] { Scaffold }, (await service.SearchAsync(Northwind, "scaffold", None, searchDescription: false)).Select(x => x.ID));

            // The site photo names the user but is closed; the other three are open.
            var inbox = (await service.ContainerInbox(Northwind, None)).ToList();
            Assert.Equal(new[] { Plan, Scaffold, Pour }, inbox.Select(x => x.ID));
            // The second enterprise has nothing open for the user, so its inbox is empty.
            Assert.Empty(await service.ContainerInbox(Harbor, None));
        }

        [Fact]
        public async Task Containers_custom_fields_statuses_keywords_and_users()
        {
            var service = new ContainerDataService(_context.Services.APIService, _context);

            var fields = (await service.ContainerCustomFields(Drawings, None)).ToList();
            // Custom fields come in order. The first offers selections, and the second carries a
            // set value.
            Assert.Equal(new[] { "Discipline", "Sheet size" }, fields.Select(x => x.Name));
            Assert.Equal(new[] { "Architecture", "Structure" }, fields[0].Selections.Values);
            Assert.Equal("A1", fields[1].Value);

            Assert.Equal(new[] { "Work in progress", "For review" }, (await service.ContainerStatuses(Drawings, None)).Select(x => x.Name));
            // Statuses and keywords depend on the container asked: the enterprise lists differ
            // from the folder's.
            Assert.Equal(new[] { "Harbor approved" }, (await service.ContainerStatuses(Harbor, None)).Select(x => x.Name));
            Assert.Equal(new[] { "Structural", "Electrical" }, (await service.ContainerKeywords(Drawings, None)).Select(x => x.Name));
            Assert.Equal(new[] { "Structural" }, (await service.ContainerKeywords(Northwind, None)).Select(x => x.Name));
            Assert.Equal(new[] { "Dana Demo", "Sam Site" }, (await service.ContainerUsers(Drawings, None)).Select(x => x.Name));
        }

        [Fact]
        public async Task Directory_contacts_and_organisations()
        {
            var service = new DirectoryDataService(_context.Services.APIService, _context);

            var contacts = (await service.ContainerContacts(Project, None)).ToList();
            Assert.Equal(new[] { "Sam Site", "Eli Sparks" }, contacts.Select(x => x.Name));
            // Contact details carry the organisation id that is used below to fetch the
            // organisation.
            var eli = await service.ContactDetails(Project, contacts[1].ID, None);
            Assert.Equal(("Bright Electrics", "Electrician", "eli@bright.example"), (eli.OrganisationName, eli.JobTitle, eli.Email));

            var organisations = (await service.ContainerOrganisations(Project, None)).ToList();
            Assert.Equal(new[] { "Northwind Construction Ltd", "Bright Electrics" }, organisations.Select(x => x.Name));
            var bright = await service.OrganisationDetails(Project, eli.OrganisationID, None);
            Assert.Equal(("5 Volt Street", "https://bright.example"), (bright.Address, bright.Url));
            // The second enterprise has no contacts.
            Assert.Empty(await service.ContainerContacts(Harbor, None));
        }

        [Fact]
        public async Task Documents_details_files_create_revise_and_upload()
        {
            var service = new DocumentDataService(_context.Services.APIService, _context);

            var plan = await service.DocumentDetails(Plan, Drawings, None);
            // Details hold the current revision with its files and primary file, plus every
            // earlier revision.
            Assert.Equal(("RT-A-001", "B", "For review", "Olga Owner"), (plan.Number, plan.CurrentRevision.Reference, plan.Status.Name, plan.Owner.Name));
            Assert.Equal(new[] { "A", "B" }, plan.Revisions.Select(x => x.Reference));
            Assert.Equal(new[] { "ground-floor-plan.pdf", "site-photo.png" }, plan.CurrentRevision.Files.Select(x => x.Name));
            Assert.Equal(G("62000000", 2), plan.CurrentRevision.PrimaryFile.ID);

            var revA = await service.RevisionDetails(Plan, PlanRevA, None);
            Assert.Equal(("A", "Sam Site", "Work in progress"), (revA.Reference, revA.Author.Name, revA.Status.Name));
            Assert.Equal(new[] { "Structural" }, revA.Keywords.Where(x => x.Selected).Select(x => x.Name));

            // RevisionFile returns a stream that the caller disposes. Its bytes must equal the
            // data file.
            using (var file = await service.RevisionFile(Plan, PlanRevB, Drawings, G("62000000", 3), None))
            using (var copy = new MemoryStream())
            {
                await file.CopyToAsync(copy);
                Assert.Equal(DataFile("site-photo.png"), copy.ToArray());
            }
            // AttachmentFile returns the whole file as a byte array rather than a stream.
            Assert.Equal(DataFile("site-minutes.txt"), await service.AttachmentFile(Minutes, MinutesRev, 1, None));

            // Create, upload its file, revise: the details then hold what was sent.
            var model = new CreateDocumentModel { Name = "Roof plan", Description = "Made by the test", Notes = "n1", Recipients = { new CreateLinkedFieldData(Sam, "Sam Site") } };
            var created = await service.CreateDocument(Drawings, model, None);
            var pdf = DataFile("ground-floor-plan.pdf");
            // The upload uses the ids that the create call returned, and the server must echo them
            // back.
            var uploaded = await service.UploadDocumentFile("roof.pdf", created.DocumentID, created.RevisionID, new MemoryStream(pdf), None);
            Assert.Equal((created.DocumentID, created.RevisionID), (uploaded.DocumentID, uploaded.RevisionID));
            // Revising adds revision B. The file added to it then becomes the document's current
            // primary file, as the asserts below check.
            var revised = await service.CreateRevision(created.DocumentID, new CreateDocumentModel { Name = "Roof plan", Notes = "second" }, None);
            await service.AddFileToDocument(created.DocumentID, revised.RevisionID, "roof-b.png", new MemoryStream(DataFile("site-photo.png")), None);

            var roof = await service.DocumentDetails(created.DocumentID, Drawings, None);
            Assert.Equal(("Roof plan", "Made by the test", Drawings), (roof.Name, roof.Description, roof.ParentID));
            Assert.Equal(new[] { "A", "B" }, roof.Revisions.Select(x => x.Reference));
            Assert.Equal((revised.RevisionID, "roof-b.png"), (roof.CurrentRevisionID, roof.CurrentRevision.PrimaryFile.Name));
            var first = await service.RevisionDetails(created.DocumentID, created.RevisionID, None);
            // Recipients sent with the create call come back on the first revision.
            Assert.Equal(new[] { "Sam Site" }, first.InternalRecipients.Select(x => x.Name));
            using (var file = await service.RevisionFile(created.DocumentID, created.RevisionID, Drawings, first.PrimaryFileID, None))
                Assert.Equal(pdf.Length, file.Length);

            // The server refuses a document where the user may not add one; the message comes through.
            var refused = await Assert.ThrowsAsync<CreateEntityException>(() => service.CreateDocument(Harbor, model, None));
            Assert.Equal("You may not add items to Harbor Estates", refused.Message);
            // An unknown document id gives null rather than throwing.
            Assert.Null(await service.DocumentDetails(Guid.NewGuid(), Drawings, None));
        }

        [Fact]
        public async Task A_refused_file_upload_is_reported()
        {
            var service = new DocumentDataService(_context.Services.APIService, _context);
            // A revision id the document does not have makes the server refuse the upload.
            var refused = await Assert.ThrowsAsync<CreateEntityException>(() => service.AddFileToDocument(Plan, Guid.NewGuid(), "extra.png", new MemoryStream(new byte[] { 1 }), None));
            Assert.Equal("Revision not found", refused.Message);
        }

        [Fact]
        public async Task Tasks_details_posts_create_and_attachments()
        {
            var service = new TaskDataService(_context.Services.APIService, _context);

            var task = await service.TaskDetails(Scaffold, None);
            // CurrentThreadID names the task's latest post, here the opening post.
            Assert.Equal(("Check scaffolding", "Sam Site", ScaffoldPost, "HIGH"), (task.Name, task.CreatedBy, task.CurrentThreadID, task.Priority));
            Assert.Equal(new[] { "Dana Demo" }, task.Recipients.Select(x => x.Name));
            var post = await service.TaskPostDetails(Scaffold, ScaffoldPost, None);
            var attachment = post.Attachments.Single();
            Assert.Equal(("Sam Site", "A", "txt"), (post.PostedBy.Name, attachment.RevisionReference, attachment.FileExtension));
            Assert.Equal(DataFile("site-minutes.txt"), await service.AttachmentFile(attachment.HeaderID, attachment.HeaderItemID, attachment.Type, None));

            var created = await service.CreateTask(TaskFolder, new CreateTaskModel
            {
                Name = "Fix handrail", Description = "Level 2", Content = "Please fix", Priority = "LOW", DateDue = new DateTime(2030, 1, 2),
                AssignedTo = new UserModel { ID = Sam, Name = "Sam Site" }, Recipients = { new CreateLinkedFieldData(Sam, "Sam Site") }
            }, None);
            // The reply and the attachment go to the task by the EntityID that the create call
            // returned.
            var reply = await service.CreateTaskPost(created.EntityID, new CreateTaskPostModel { Content = "Done, photo attached" }, None);
            await service.AddAttachmentToTask(created.EntityID, "handrail.png", new MemoryStream(DataFile("site-photo.png")), None);

            var fix = await service.TaskDetails(created.EntityID, None);
            // After the reply, the task's current thread is that reply. The due date survives the
            // round trip, so NoDueDate is false.
            Assert.Equal(("Fix handrail", "LOW", false, new DateTime(2030, 1, 2), reply.PostID), (fix.Name, fix.Priority, fix.NoDueDate, fix.DateDue, fix.CurrentThreadID));
            var replyPost = await service.TaskPostDetails(created.EntityID, reply.PostID, None);
            // The reply is numbered "2" after the opening post, and ActionTo names the user the
            // task was assigned to.
            Assert.Equal(("Done, photo attached", "2", "Sam Site"), (replyPost.Content, replyPost.Reference, replyPost.ActionTo));
            var photo = replyPost.Attachments.Single();
            Assert.Equal(DataFile("site-photo.png"), await service.AttachmentFile(photo.HeaderID, photo.HeaderItemID, photo.Type, None));

            // An empty model is refused with the server's validation message.
            var refused = await Assert.ThrowsAsync<CreateEntityException>(() => service.CreateTask(TaskFolder, new CreateTaskModel(), None));
            Assert.Equal("A name is required", refused.Message);
        }

        [Fact]
        public async Task Discussions_details_posts_create_and_attachments()
        {
            var service = new DiscussionDataService(_context.Services.APIService, _context);
            var documents = new DocumentDataService(_context.Services.APIService, _context);

            var pour = await service.DiscussionDetails(Pour, None);
            // NoDueDate is true for this discussion, which has a single post, "1".
            Assert.Equal(("Concrete pour date", true, PourPost, EntityType.Discussion), (pour.Name, pour.NoDueDate, pour.CurrentThreadID, pour.EntityType));
            Assert.Equal(new[] { "Dana Demo", "Sam Site" }, pour.Recipients.Select(x => x.Name));
            Assert.Equal(new[] { "1" }, pour.Posts.Select(x => x.Reference));
            var post = await service.DiscussionPostDetails(Pour, PourPost, None);
            var notes = post.Attachments.Single();
            Assert.Equal(("Pour moved to Friday, notes attached.", "site-minutes.txt"), (post.Content, notes.Name));
            // Discussion attachments are downloaded through the document service.
            Assert.Equal(DataFile("site-minutes.txt"), await documents.AttachmentFile(notes.HeaderID, notes.HeaderItemID, notes.Type, None));

            var created = await service.CreateDiscussion(TalkFolder, new CreateDiscussionModel { Name = "Crane hire", Description = "Which crane", Content = "Options?" }, None);
            var reply = await service.CreateDiscussionPost(created.EntityID, new CreateDiscussionPostModel { Content = "Tower crane" }, None);
            await service.AddAttachmentToDiscussion(created.EntityID, "quote.txt", new MemoryStream(new byte[] { 1, 2, 3 }), None);

            var crane = await service.DiscussionDetails(created.EntityID, None);
            Assert.Equal(("Crane hire", "Which crane", "Dana Demo"), (crane.Name, crane.Description, crane.CreatedBy));
            // The created discussion holds post "1" and the reply "2".
            Assert.Equal(new[] { "1", "2" }, crane.Posts.Select(x => x.Reference));
            var replyPost = await service.DiscussionPostDetails(created.EntityID, reply.PostID, None);
            Assert.Equal(("Tower crane", "Dana Demo"), (replyPost.Content, replyPost.PostedBy.Name));
            var quote = replyPost.Attachments.Single();
            // The uploaded bytes come back unchanged through the reply's attachment.
            Assert.Equal(new byte[] { 1, 2, 3 }, await documents.AttachmentFile(quote.HeaderID, quote.HeaderItemID, quote.Type, None));

            // An unknown discussion id gives null rather than throwing.
            Assert.Null(await service.DiscussionDetails(Guid.NewGuid(), None));
        }
    }
}
