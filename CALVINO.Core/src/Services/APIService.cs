/*
 * Turns each service method into one HTTP request against the configured server and hands the
 * reply to a parser. Every public method funnels through GetAsync, PostAsync or, for raw file
 * bytes, GetBytesAsync. CreateRequest builds the absolute address, query and bearer header, and
 * Format renders each query value. The server address is per-instance state set by ChangeServer,
 * while the HttpClient is one static instance shared by every APIService. JSON replies reach their
 * parser with both the status code and the body text, so an error status is handed on rather than
 * thrown here; byte downloads throw instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.Core.Services.Interfaces;

namespace CALVINO.Core.Services
{
    /// <summary>
    /// Calls the web API over HTTP: each call has its own route, "api/" plus its ResponseCall name
    /// under APIServerUri, with the arguments in the query string and the security token as a
    /// bearer token. Each reply is read by the matching model parser.
    /// </summary>
    public class APIService : IAPIService
    {
        /// <summary>
        /// One client serves all instances and all servers. Each request carries an absolute
        /// address, so nothing on the client has to be reset when the server changes.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Null until ChangeServer runs. The Uri(Uri, string) constructor used by CreateRequest
        /// rejects a null base, so ChangeServer has to come before every call except a token
        /// request given its own data centre address.
        /// </summary>
        public Uri APIServerUri { get; private set; }

        /// <summary>
        /// Null while no server is set, because of the null-conditional access.
        /// </summary>
        public string CurrentServerHostName { get { return APIServerUri?.Host; } }

        public void ChangeServer(Uri server)
        {
            // Only the address is replaced and nothing is cached per server, so the next request
            // goes to the new server.
            APIServerUri = server;
        }

        /// <summary>
        /// The credentials go as a JSON body rather than in the query string, and the token is
        /// null, so the request carries no Authorization header.
        /// </summary>
        public Task<OperationResults<AuthenticationTokenModel>> RetrieveSecureTokenForUserAsync(string username, string password, Uri dataCentreAddress, string secretKey, CancellationToken cancellationToken)
        {
            // The data centre address, when given, is asked instead of the current server.
            var body = JsonContent(new { Username = username, Password = password, SecretKey = secretKey });
            // No query arguments are given, so the address is just the route.
            return SendAsync(HttpMethod.Post, dataCentreAddress ?? APIServerUri, ResponseCall.SecureTokenService, null, body, AuthenticationTokenModel.CreateAuthenticationTokenModelResults, cancellationToken);
        }

        public Task<OperationResults<IEnumerable<ContainerModel>>> RetrieveContainerChildrenAsync(Guid containerID, bool recursive, string securityToken, CancellationToken cancellationToken)
        {
            // recursive goes as "true" or "false" through Format, not as the "True" that
            // bool.ToString gives.
            return GetAsync(ResponseCall.SubContainers, securityToken, ContainerModel.CreateContainerModelResults, cancellationToken,
                ("containerID", containerID), ("recursive", recursive));
        }

        public Task<OperationResults<IEnumerable<IEntitySummary>>> SearchContainerAsync(Guid containerID, string searchQuery, string securityToken, CancellationToken cancellationToken, bool searchDocuments = true, bool searchTasks = true, bool searchDiscussions = true, bool searchName = true, bool searchDescription = true)
        {
            // Each search flag is sent even when left at its default, since a bool is never null.
            // The query text is escaped, so "a b&c" becomes "a%20b%26c".
            return GetAsync(ResponseCall.SearchResults, securityToken, SearchResultModel.CreateSearchResultModelResults, cancellationToken,
                ("containerID", containerID), ("searchQuery", searchQuery), ("searchDocuments", searchDocuments), ("searchTasks", searchTasks),
                ("searchDiscussions", searchDiscussions), ("searchName", searchName), ("searchDescription", searchDescription));
        }

        public Task<OperationResults<ContainerContentsModel>> RetrieveContainerContentsAsync(Guid containerID, ContainerType containerType, bool includeSubFolders, bool downloadAll, int fromIndex, string cacheIdentifier, string securityToken, CancellationToken cancellationToken)
        {
            // The lambda captures containerID and containerType because
            // CreateContainerContentsModelResults takes them besides the reply. A null
            // cacheIdentifier is left out of the query, and containerType goes as its EnumRawValue
            // text when it has one.
            return GetAsync(ResponseCall.ContainerAll, securityToken, (status, data) => ContainerContentsModel.CreateContainerContentsModelResults(status, containerID, containerType, data), cancellationToken,
                ("containerID", containerID), ("containerType", containerType), ("includeSubFolders", includeSubFolders), ("downloadAll", downloadAll),
                ("fromIndex", fromIndex), ("cacheIdentifier", cacheIdentifier));
        }

        public Task<OperationResults<IEnumerable<CustomFieldModel>>> RetrieveContainerCustomFieldsAsync(Guid containerID, string securityToken, CancellationToken cancellationToken)
        {
            // The keyword, status, organisation and user calls below follow this same shape: one
            // containerID argument, with a list read from the reply.
            return GetAsync(ResponseCall.ContainerCustomFields, securityToken, CustomFieldModel.CreateCustomFieldModelResults, cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults<IEnumerable<KeywordModel>>> RetrieveContainerKeywordsAsync(Guid containerID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.ContainerKeywords, securityToken, KeywordModel.CreateKeywordModelResults, cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults<IEnumerable<StatusModel>>> RetrieveContainerStatusesAsync(Guid containerID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.ContainerStatuses, securityToken, StatusModel.CreateStatusModelResults, cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults<IEnumerable<OrganisationSummaryModel>>> RetrieveContainerOrganisationsAsync(Guid containerID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.DirectoryOrganisations, securityToken, OrganisationSummaryModel.CreateOrganisationSummaryModelResults, cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults<IEnumerable<UserModel>>> RetrieveContainerUsersAsync(Guid containerID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.ContainerUsers, securityToken, UserModel.CreateUserModelResults, cancellationToken, ("containerID", containerID));
        }

        public async Task<Stream> RetrieveRevisionFileAsync(Guid documentID, Guid revisionID, Guid contextID, Guid fileID, string securityToken, CancellationToken cancellationToken)
        {
            // The whole file is read into memory before a stream is returned, so memory use grows
            // with the file's size.
            var bytes = await GetBytesAsync(ResponseCall.RevisionFile, securityToken, cancellationToken,
                ("documentID", documentID), ("revisionID", revisionID), ("contextID", contextID), ("fileID", fileID));
            // The MemoryStream starts at position 0 and no longer depends on the HTTP response,
            // which has already been disposed.
            return new MemoryStream(bytes);
        }

        public Task<byte[]> RetrieveAttachmentFileAsync(Guid headerID, Guid headerItemID, int type, string securityToken, CancellationToken cancellationToken)
        {
            // A non-success status throws from GetBytesAsync rather than giving an empty array.
            return GetBytesAsync(ResponseCall.Attachment, securityToken, cancellationToken, ("headerID", headerID), ("headerItemID", headerItemID), ("type", type));
        }

        public Task<OperationResults<DocumentDetailsModel>> RetrieveDocumentDetailsAsync(Guid documentID, Guid parentID, string securityToken, CancellationToken cancellationToken)
        {
            // Guids go in their default hyphenated lower-case form through Format.
            return GetAsync(ResponseCall.DocumentDetail, securityToken, DocumentDetailsModel.CreateDocumentDetailsModelResults, cancellationToken,
                ("documentID", documentID), ("parentID", parentID));
        }

        public Task<OperationResults<RevisionDetailsModel>> RetrieveRevisionDetailsAsync(Guid documentID, Guid revisionID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.RevisionDetail, securityToken, RevisionDetailsModel.CreateRevisionDetailsModelResults, cancellationToken,
                ("documentID", documentID), ("revisionID", revisionID));
        }

        public Task<OperationResults> CreateDocumentAsync(Guid containerID, CreateDocumentModel model, string securityToken, CancellationToken cancellationToken)
        {
            // The model goes as the JSON body and only the container is named in the query. Any
            // ids the reply names land in ObjectID and ObjectChildID.
            return PostAsync(ResponseCall.CreateDocument, securityToken, JsonContent(model), cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults> CreateRevisionAsync(Guid documentID, CreateDocumentModel model, string securityToken, CancellationToken cancellationToken)
        {
            // Uses the same CreateDocumentModel body as CreateDocumentAsync; only the route and
            // the documentID argument differ.
            return PostAsync(ResponseCall.CreateRevision, securityToken, JsonContent(model), cancellationToken, ("documentID", documentID));
        }

        public Task<OperationResults<IEnumerable<ContactSummaryModel>>> RetrieveContainerContactsAsync(Guid containerID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.DirectoryContacts, securityToken, ContactSummaryModel.CreateContactSummaryModelResults, cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults<ContactDetailModel>> RetrieveContactDetailsAsync(Guid containerID, Guid contactID, string securityToken, CancellationToken cancellationToken)
        {
            // Both the container and the contact are sent, so the same contact id is looked up
            // within the given container's directory.
            return GetAsync(ResponseCall.DirectoryContactDetail, securityToken, ContactDetailModel.CreateContactDetailsModelResults, cancellationToken,
                ("containerID", containerID), ("contactID", contactID));
        }

        public Task<OperationResults<OrganisationDetailModel>> RetrieveOrganisationDetailsAsync(Guid containerID, Guid organisationID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.DirectoryOrganisationDetail, securityToken, OrganisationDetailModel.CreateOrganisationDetailsModelResults, cancellationToken,
                ("containerID", containerID), ("organisationID", organisationID));
        }

        public Task<OperationResults<ContainerModel>> RetrieveContainerAsync(Guid enterpriseID, Guid containerID, string securityToken, CancellationToken cancellationToken)
        {
            // Reads one ContainerModel through CreateSearchContainerModelFromSearchResults, not
            // the list parser used by RetrieveContainerChildrenAsync.
            return GetAsync(ResponseCall.ContainerSummary, securityToken, ContainerModel.CreateSearchContainerModelFromSearchResults, cancellationToken,
                ("enterpriseID", enterpriseID), ("containerID", containerID));
        }

        public Task<OperationResults> UploadDocumentFileAsync(string fileName, Guid documentID, Guid revisionID, Stream content, string securityToken, CancellationToken cancellationToken)
        {
            // The stream is the raw body and the file name travels escaped in the query. Disposing
            // the request after the call also disposes the StreamContent, and with it the caller's
            // stream.
            return PostAsync(ResponseCall.UploadDocumentFile, securityToken, FileContent(content), cancellationToken,
                ("fileName", fileName), ("documentID", documentID), ("revisionID", revisionID));
        }

        /// <summary>
        /// Each inbox type has its own route; the rows are read as search rows, which carry the
        /// recipient and state fields the inbox is filtered on.
        /// </summary>
        public Task<OperationResults<IEnumerable<IEntitySummary>>> RetrieveInboxAsync(Guid containerID, EntityType inboxType, int fromIndex, string securityToken, CancellationToken cancellationToken)
        {
            // Task and Discussion pick their own routes; every other EntityType, not only
            // Document, falls to FYADocuments.
            var call = inboxType == EntityType.Task ? ResponseCall.FYATasks
                : inboxType == EntityType.Discussion ? ResponseCall.FYADiscussions
                : ResponseCall.FYADocuments;
            // inboxType is still sent as a query argument alongside the route it chose, and
            // fromIndex goes as invariant digits, e.g. 25 as "25".
            return GetAsync(call, securityToken, SearchResultModel.CreateSearchResultModelResults, cancellationToken,
                ("containerID", containerID), ("inboxType", inboxType), ("fromIndex", fromIndex));
        }

        public Task<OperationResults<TaskDetailsModel>> RetrieveTaskDetailsAsync(Guid taskID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.TaskDetail, securityToken, TaskDetailsModel.CreateTaskDetailsModelResults, cancellationToken, ("taskID", taskID));
        }

        public Task<OperationResults<TaskPostDetailsModel>> RetrieveTaskPostDetailsAsync(Guid taskID, Guid taskPostID, string securityToken, CancellationToken cancellationToken)
        {
            // Both ids are sent; CreateTaskPostDetailsModelResults keeps only the first post in
            // the reply.
            return GetAsync(ResponseCall.PostDetail, securityToken, TaskPostDetailsModel.CreateTaskPostDetailsModelResults, cancellationToken,
                ("taskID", taskID), ("taskPostID", taskPostID));
        }

        public Task<OperationResults<DiscussionDetailsModel>> RetrieveDiscussionDetailsAsync(Guid discussionID, string securityToken, CancellationToken cancellationToken)
        {
            return GetAsync(ResponseCall.DiscussionDetail, securityToken, DiscussionDetailsModel.CreateDiscussionDetailsModelResults, cancellationToken, ("discussionID", discussionID));
        }

        public Task<OperationResults<DiscussionPostDetailsModel>> RetrieveDiscussionPostDetailsAsync(Guid discussionID, Guid discussionPostID, string securityToken, CancellationToken cancellationToken)
        {
            // Mirrors the task-post call, with the discussion and its post as the two ids.
            return GetAsync(ResponseCall.DiscussionPostDetail, securityToken, DiscussionPostDetailsModel.CreateDiscussionPostDetailsModelResults, cancellationToken,
                ("discussionID", discussionID), ("discussionPostID", discussionPostID));
        }

        public Task<OperationResults> CreateTaskAsync(Guid containerID, CreateTaskModel model, string securityToken, CancellationToken cancellationToken)
        {
            // Like every create call, this posts the model as JSON and gets back only the status
            // entry.
            return PostAsync(ResponseCall.CreateTask, securityToken, JsonContent(model), cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults> UploadTaskAttachmentFileAsync(string fileName, Guid taskID, Stream content, string securityToken, CancellationToken cancellationToken)
        {
            // Same upload path as document files: octet-stream body, file name in the query, and
            // the stream disposed along with the request.
            return PostAsync(ResponseCall.UploadTaskAttachment, securityToken, FileContent(content), cancellationToken, ("fileName", fileName), ("taskID", taskID));
        }

        public Task<OperationResults> UploadDiscussionAttachmentFileAsync(string fileName, Guid discussionID, Stream content, string securityToken, CancellationToken cancellationToken)
        {
            return PostAsync(ResponseCall.UploadDiscussionAttachment, securityToken, FileContent(content), cancellationToken, ("fileName", fileName), ("discussionID", discussionID));
        }

        public Task<OperationResults> CreateTaskPostAsync(Guid taskID, CreateTaskPostModel model, string securityToken, CancellationToken cancellationToken)
        {
            return PostAsync(ResponseCall.CreateTaskPost, securityToken, JsonContent(model), cancellationToken, ("taskID", taskID));
        }

        public Task<OperationResults> CreateDiscussionAsync(Guid containerID, CreateDiscussionModel model, string securityToken, CancellationToken cancellationToken)
        {
            return PostAsync(ResponseCall.CreateDiscussion, securityToken, JsonContent(model), cancellationToken, ("containerID", containerID));
        }

        public Task<OperationResults> CreateDiscussionPostAsync(Guid discussionID, CreateDiscussionPostModel model, string securityToken, CancellationToken cancellationToken)
        {
            return PostAsync(ResponseCall.CreateDiscussionPost, securityToken, JsonContent(model), cancellationToken, ("discussionID", discussionID));
        }

        public Task<OperationResults<UserDetailProfileModel>> RetrieveUserDetailProfileAsync(Guid contextId, Guid profileId, string securityToken, CancellationToken cancellationToken)
        {
            // The argument names go exactly as written, "contextId" and "profileId", unlike the
            // ID-suffixed names of the other calls.
            return GetAsync(ResponseCall.UserDetailProfile, securityToken, UserDetailProfileModel.CreateUserDetailProfileModelResults, cancellationToken,
                ("contextId", contextId), ("profileId", profileId));
        }

        public Task<OperationResults<UserDetailProfileModel>> GetProfileAsync(Guid loginId, string accessToken)
        {
            // No cancellation token is given, so the request runs until it completes or the
            // HttpClient's own timeout ends it; the access token is the bearer token.
            return GetAsync(ResponseCall.Profile, accessToken, UserDetailProfileModel.CreateUserDetailProfileModelResults, CancellationToken.None, ("loginId", loginId));
        }

        public async Task<AuthService> GetAuthServiceAsync()
        {
            // No token and no arguments, so the address has no query and the request has no
            // Authorization header.
            var result = await GetAsync(ResponseCall.AuthService, null, AuthService.CreateAuthService, CancellationToken.None);
            // Success and Message are not passed on; callers get only what CreateAuthService put
            // in Model.
            return result.Model;
        }

        // Plumbing

        private Task<T> GetAsync<T>(ResponseCall call, string securityToken, Func<HttpStatusCode, string, T> parse, CancellationToken cancellationToken, params (string Name, object Value)[] args)
        {
            // Every GET goes to the current server with no body.
            return SendAsync(HttpMethod.Get, APIServerUri, call, securityToken, null, parse, cancellationToken, args);
        }

        /// <summary>
        /// The parser takes the reply's "OperationResults" value whether it is an object or an
        /// array. A reply without that key hands null to OperationResults, which leaves Success
        /// false, and a body that is not JSON makes JObject.Parse throw.
        /// </summary>
        private Task<OperationResults> PostAsync(ResponseCall call, string securityToken, HttpContent content, CancellationToken cancellationToken, params (string Name, object Value)[] args)
        {
            // Create and upload replies carry only the status entry.
            return SendAsync(HttpMethod.Post, APIServerUri, call, securityToken, content,
                (status, data) => new OperationResults(status, Newtonsoft.Json.Linq.JObject.Parse(data)["OperationResults"]), cancellationToken, args);
        }

        /// <summary>
        /// Core of every JSON call: it builds the request, attaches the body, sends it, and hands
        /// status and body text to parse.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpMethod method, Uri server, ResponseCall call, string securityToken, HttpContent content, Func<HttpStatusCode, string, T> parse, CancellationToken cancellationToken, params (string Name, object Value)[] args)
        {
            // The using disposes the request, and with it any content passed in, once the reply
            // has been read, so bodies handed to this method are owned here.
            using (var request = CreateRequest(method, server, call, securityToken, args))
            {
                // Content stays null for every GET.
                request.Content = content;
                // The response is disposed only after its body has been read into a string.
                using (var response = await _httpClient.SendAsync(request).HandleCancellation(cancellationToken))
                {
                    // The body is read whatever the status, so an error reply's status entry still
                    // reaches the parser; this read is not given the cancellation token.
                    var data = await response.Content.ReadAsStringAsync();
                    // The parser decides the outcome: for a 500 reply holding
                    // {"OperationResults":[{"Success":true}]}, OperationResults still gives
                    // Success false because the status is outside 200-299.
                    return parse(response.StatusCode, data);
                }
            }
        }

        /// <summary>
        /// File replies are raw bytes with no status entry, so a failed reply throws
        /// HttpRequestException.
        /// </summary>
        private async Task<byte[]> GetBytesAsync(ResponseCall call, string securityToken, CancellationToken cancellationToken, params (string Name, object Value)[] args)
        {
            // Builds the address and header the same way as SendAsync, but the reply is read as
            // bytes instead of being parsed.
            using (var request = CreateRequest(HttpMethod.Get, APIServerUri, call, securityToken, args))
            using (var response = await _httpClient.SendAsync(request).HandleCancellation(cancellationToken))
            {
                // Throws before reading for any status outside 200-299, since a byte reply has no
                // status entry to report failure.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        private static HttpRequestMessage CreateRequest(HttpMethod method, Uri server, ResponseCall call, string securityToken, (string Name, object Value)[] args)
        {
            // Pairs with a null value are dropped entirely, so a null optional argument leaves no
            // "name=" behind. Names go unescaped and values escaped; for example, ("containerID",
            // id), ("recursive", false) gives "containerID=" plus the id, then "&recursive=false".
            var query = string.Join("&", args.Where(x => x.Value != null).Select(x => x.Name + "=" + Uri.EscapeDataString(Format(x.Value))));
            // The route is resolved relative to server by the usual URI rules: a base path ending
            // in /app/ keeps app, while one ending in /app without the slash loses it. No '?' is
            // added when the query is empty, and the route text comes from concatenation, not from
            // Format.
            var request = new HttpRequestMessage(method, new Uri(server, "api/" + call + (query.Length > 0 ? "?" + query : "")));
            // A null or empty token sends no Authorization header, which is how the token and
            // auth-service requests go out.
            if (!string.IsNullOrEmpty(securityToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", securityToken);
            return request;
        }

        /// <summary>
        /// Enums go as their EnumRawValue text ("PROJECT", "TASKITEM"); a value without one goes
        /// as its name or number.
        /// </summary>
        private static string Format(object value)
        {
            // Checked first so bools go in lower case; Convert.ToString would give "True" and
            // "False".
            if (value is bool)
                return (bool)value ? "true" : "false";

            if (value is Enum)
            {
                // The field is looked up by the enum's name. A value with no single named field,
                // such as an undefined number or a flags combination like "A, B", gives a null
                // field and falls back to ToString.
                var field = value.GetType().GetRuntimeField(value.ToString());
                var attribute = field?.GetCustomAttribute<EnumRawValueAttribute>();
                return attribute != null ? attribute.RawValue : value.ToString();
            }

            // Invariant culture keeps the text independent of the device's culture, e.g. 1.5 stays
            // "1.5" rather than "1,5".
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static HttpContent JsonContent(object model)
        {
            // Serialised with Json.NET's default settings, so property names go as declared; the
            // token request's anonymous object becomes {"Username":…,"Password":…,"SecretKey":…},
            // sent as UTF-8 application/json.
            return new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
        }

        private static HttpContent FileContent(Stream content)
        {
            // The stream is not copied; it is read when the request is sent, from its current
            // position, so a stream that was just written to has to be rewound first.
            var fileContent = new StreamContent(content);
            // Marks the body as plain binary whatever the file's extension; the name travels
            // separately in the query.
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return fileContent;
        }
    }
}
