// Stand-in for the CALVINO web API: one route per call under /api/, named as CALVINO.Core's
// ResponseCall names them. Every call but AuthService and SecureTokenService needs a bearer token
// this server issued.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalvinoServer
{
    internal static class ApiRoutes
    {
        public static string BearerToken(HttpRequest req)
        {
            string header = req.Headers.Authorization;
            return header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        public static void Map(WebApplication app, DataStore store, TokenStore tokens)
        {
            app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value ?? "";
                if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase)
                    && !path.Equals("/api/AuthService", StringComparison.OrdinalIgnoreCase)
                    && !path.Equals("/api/SecureTokenService", StringComparison.OrdinalIgnoreCase)
                    && !tokens.IsValidAccessToken(BearerToken(context.Request)))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    context.Response.ContentType = "application/json";
                    await context.Response.WriteAsync(DataStore.Op(false, "Not signed in").ToJsonString());
                    return;
                }
                await next();
            });

            IResult Reply(Func<JsonObject> answer)
            {
                lock (store.Sync)
                    return Results.Content(answer().ToJsonString(), "application/json");
            }

            IResult Bytes(Func<byte[]> answer, string fileName = null)
            {
                byte[] bytes;
                lock (store.Sync)
                    bytes = answer();
                return bytes == null ? Results.NotFound() : Results.Bytes(bytes, "application/octet-stream", fileName);
            }

            async Task<JsonNode> Body(HttpRequest req) => JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()) ?? new JsonObject();

            async Task<byte[]> Content(HttpRequest req)
            {
                using (var ms = new MemoryStream())
                {
                    await req.Body.CopyToAsync(ms);
                    return ms.ToArray();
                }
            }

            app.MapGet("/api/AuthService", (HttpRequest req) => Reply(() =>
            {
                var reply = DataStore.Op(true);
                reply["AuthServiceUrl"] = SignInRoutes.BaseUrl(req);
                reply["ClientId"] = store.Account.ClientId;
                return reply;
            }));

            app.MapPost("/api/SecureTokenService", async (HttpRequest req) =>
            {
                var body = await Body(req);
                if ((string)body["Username"] != store.Account.Username || (string)body["Password"] != store.Account.Password)
                    return Reply(() => DataStore.Op(false, "The user name or password is not correct"));
                var session = Guid.NewGuid();
                var token = tokens.IssueAccessToken(session.ToString("N"));
                return Reply(() =>
                {
                    var reply = DataStore.Op(true);
                    reply["SecureToken"] = new JsonObject
                    {
                        ["ID"] = store.Account.LoginID, ["Token"] = token, ["AccessToken"] = token, ["ProfileId"] = store.Account.ProfileID,
                        ["SessionTokenId"] = session.ToString(), ["AccessTokenExpiration"] = DateTime.Now.AddSeconds(TokenStore.AccessTokenLifetime).ToString("s")
                    };
                    return reply;
                });
            });

            app.MapGet("/api/Profile", (Guid loginId) => Reply(() => loginId == Guid.Parse(store.Account.LoginID) ? store.Profile(store.ProfileID) : DataStore.Op(false, "Unknown login")));
            app.MapGet("/api/UserDetailProfile", (Guid contextId, Guid profileId) => Reply(() => store.Profile(profileId)));

            app.MapGet("/api/SubContainers", (Guid containerID, bool recursive) => Reply(() => store.ContainerChildren(containerID, recursive)));
            app.MapGet("/api/ContainerSummary", (Guid enterpriseID, Guid containerID) => Reply(() => store.ContainerSummary(enterpriseID, containerID)));
            app.MapGet("/api/ContainerAll", (Guid containerID, int fromIndex) => Reply(() => store.ContainerContents(containerID, fromIndex)));
            app.MapGet("/api/SearchResults", (Guid containerID, string searchQuery, bool searchDocuments, bool searchTasks, bool searchDiscussions, bool searchName, bool searchDescription) =>
                Reply(() => store.Search(containerID, searchQuery, searchDocuments, searchTasks, searchDiscussions, searchName, searchDescription)));
            app.MapGet("/api/FYADocuments", (Guid containerID, int fromIndex) => Reply(() => store.Inbox(containerID, "DOCUMENT", fromIndex)));
            app.MapGet("/api/FYATasks", (Guid containerID, int fromIndex) => Reply(() => store.Inbox(containerID, "TASKITEM", fromIndex)));
            app.MapGet("/api/FYADiscussions", (Guid containerID, int fromIndex) => Reply(() => store.Inbox(containerID, "DISCUSSIONITEM", fromIndex)));
            app.MapGet("/api/ContainerCustomFields", (Guid containerID) => Reply(() => store.CustomFields(containerID)));
            app.MapGet("/api/ContainerStatuses", (Guid containerID) => Reply(() => store.Statuses(containerID)));
            app.MapGet("/api/ContainerKeywords", (Guid containerID) => Reply(() => store.Keywords(containerID)));
            app.MapGet("/api/ContainerUsers", (Guid containerID) => Reply(() => store.ContainerUsers(containerID)));

            app.MapGet("/api/DirectoryContacts", (Guid containerID) => Reply(() => store.Contacts(containerID)));
            app.MapGet("/api/DirectoryContactDetail", (Guid containerID, Guid contactID) => Reply(() => store.ContactDetail(containerID, contactID)));
            app.MapGet("/api/DirectoryOrganisations", (Guid containerID) => Reply(() => store.Organisations(containerID)));
            app.MapGet("/api/DirectoryOrganisationDetail", (Guid containerID, Guid organisationID) => Reply(() => store.OrganisationDetail(containerID, organisationID)));

            app.MapGet("/api/DocumentDetail", (Guid documentID, Guid parentID) => Reply(() => store.DocumentDetail(documentID)));
            app.MapGet("/api/RevisionDetail", (Guid documentID, Guid revisionID) => Reply(() => store.RevisionDetail(documentID, revisionID)));
            app.MapGet("/api/RevisionFile", (Guid documentID, Guid revisionID, Guid contextID, Guid fileID) => Bytes(() => store.RevisionFile(documentID, revisionID, fileID)));
            app.MapGet("/api/Attachment", (Guid headerID, Guid headerItemID, int type) => Bytes(() => store.AttachmentFile(headerID, headerItemID, type)));
            app.MapPost("/api/CreateDocument", async (Guid containerID, HttpRequest req) => { var m = await Body(req); return Reply(() => store.CreateDocument(containerID, m)); });
            app.MapPost("/api/CreateRevision", async (Guid documentID, HttpRequest req) => { var m = await Body(req); return Reply(() => store.CreateRevision(documentID, m)); });
            app.MapPost("/api/UploadDocumentFile", async (string fileName, Guid documentID, Guid revisionID, HttpRequest req) =>
            { var c = await Content(req); return Reply(() => store.UploadDocumentFile(fileName, documentID, revisionID, c)); });

            app.MapGet("/api/TaskDetail", (Guid taskID) => Reply(() => store.PostContainerDetail("Task", taskID)));
            app.MapGet("/api/PostDetail", (Guid taskID, Guid taskPostID) => Reply(() => store.PostDetail("Task", taskID, taskPostID)));
            app.MapPost("/api/CreateTask", async (Guid containerID, HttpRequest req) => { var m = await Body(req); return Reply(() => store.CreatePostContainer("Task", containerID, m)); });
            app.MapPost("/api/CreateTaskPost", async (Guid taskID, HttpRequest req) => { var m = await Body(req); return Reply(() => store.CreatePost("Task", taskID, m)); });
            app.MapPost("/api/UploadTaskAttachment", async (string fileName, Guid taskID, HttpRequest req) =>
            { var c = await Content(req); return Reply(() => store.UploadAttachment("Task", fileName, taskID, c)); });

            app.MapGet("/api/DiscussionDetail", (Guid discussionID) => Reply(() => store.PostContainerDetail("Discussion", discussionID)));
            app.MapGet("/api/DiscussionPostDetail", (Guid discussionID, Guid discussionPostID) => Reply(() => store.PostDetail("Discussion", discussionID, discussionPostID)));
            app.MapPost("/api/CreateDiscussion", async (Guid containerID, HttpRequest req) => { var m = await Body(req); return Reply(() => store.CreatePostContainer("Discussion", containerID, m)); });
            app.MapPost("/api/CreateDiscussionPost", async (Guid discussionID, HttpRequest req) => { var m = await Body(req); return Reply(() => store.CreatePost("Discussion", discussionID, m)); });
            app.MapPost("/api/UploadDiscussionAttachment", async (string fileName, Guid discussionID, HttpRequest req) =>
            { var c = await Content(req); return Reply(() => store.UploadAttachment("Discussion", fileName, discussionID, c)); });
        }
    }
}
