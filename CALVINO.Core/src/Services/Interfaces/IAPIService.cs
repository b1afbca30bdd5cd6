using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;

namespace CALVINO.Core.Services.Interfaces
{
    /// <summary>
    /// Provides a service for calling the web API
    /// </summary>
    public interface IAPIService
    {
        /// <summary>
        /// Switches the target server. Later calls go to the new address, as reported by
        /// APIServerUri and CurrentServerHostName.
        /// </summary>
        void ChangeServer(Uri server);

        /// <summary>
        /// Authenticates a user with the supplied credentials against
        /// the supplied data centre address and returns the authentication
        /// token for the user.
        /// </summary>
        /// <param name="username">
        /// Username
        /// </param>
        /// <param name="password">
        /// Password
        /// </param>
        Task<OperationResults<AuthenticationTokenModel>> RetrieveSecureTokenForUserAsync(string username, string password, Uri dataCentreAddress, string secretKey, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves all the children of a specified container
        /// </summary>
        /// <param name="containerID">
        /// The id of the container for which to retrieve all the children.
        /// </param>
        /// <returns>
        /// A task that completes with the child containers
        /// </returns>
        Task<OperationResults<IEnumerable<ContainerModel>>> RetrieveContainerChildrenAsync(Guid containerID, bool recursive, string securityToken, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// The optional flags come after the cancellation token and all default to true. Passing
        /// only the required arguments searches documents, tasks and discussions by both name and
        /// description.
        /// </summary>
        Task<OperationResults<IEnumerable<IEntitySummary>>> SearchContainerAsync(Guid containerID, string searchQuery, string securityToken, System.Threading.CancellationToken cancellationToken, bool searchDocuments = true, bool searchTasks = true, bool searchDiscussions = true, bool searchName = true, bool searchDescription = true);

        /// <summary>
        /// Retrieves the contents of a container.
        /// </summary>
        /// <param name="containerID">
        /// The container to retrieve the contents for.
        /// </param>
        /// <returns>
        /// A task that completes with the response.
        /// </returns>
        Task<OperationResults<ContainerContentsModel>> RetrieveContainerContentsAsync(Guid containerID, ContainerType containerType, bool includeSubFolders, bool downloadAll, int fromIndex, string cacheIdentifier, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<IEnumerable<CustomFieldModel>>> RetrieveContainerCustomFieldsAsync(Guid containerID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<IEnumerable<KeywordModel>>> RetrieveContainerKeywordsAsync(Guid containerID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<IEnumerable<StatusModel>>> RetrieveContainerStatusesAsync(Guid containerID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<IEnumerable<OrganisationSummaryModel>>> RetrieveContainerOrganisationsAsync(Guid containerID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<IEnumerable<UserModel>>> RetrieveContainerUsersAsync(Guid containerID, string securityToken, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves a document from the CALVINO revision library
        /// </summary>
        /// <param name="documentID">
        /// The document id of the document to retrieve.
        /// </param>
        /// <param name="revisionID">
        /// The revision id of the revision to retrieve
        /// </param>
        /// <param name="contextID">
        /// The id of the parent container or dynamic virtual container of
        /// the revision object
        /// </param>
        /// <param name="fileID">
        /// The file id of the file attachment.
        /// </param>
        /// <returns>
        /// A task that completes with the file content.
        /// </returns>
        Task<Stream> RetrieveRevisionFileAsync(Guid documentID, Guid revisionID, Guid contextID, Guid fileID, string securityToken, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns raw bytes with no OperationResults wrapper, so a failure cannot be reported as a
        /// result status. The whole file is held in memory.
        /// </summary>
        Task<byte[]> RetrieveAttachmentFileAsync(Guid headerID, Guid headerItemID, int type, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<DocumentDetailsModel>> RetrieveDocumentDetailsAsync(Guid documentID, Guid parentID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<RevisionDetailsModel>> RetrieveRevisionDetailsAsync(Guid documentID, Guid revisionID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults> CreateDocumentAsync(Guid containerID, CreateDocumentModel model, string securityToken, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Reuses CreateDocumentModel, but the revision is keyed by documentID rather than by a
        /// container.
        /// </summary>
        Task<OperationResults> CreateRevisionAsync(Guid documentID, CreateDocumentModel model, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<IEnumerable<ContactSummaryModel>>> RetrieveContainerContactsAsync(Guid containerID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<ContactDetailModel>> RetrieveContactDetailsAsync(Guid containerID, Guid contactID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<OrganisationDetailModel>> RetrieveOrganisationDetailsAsync(Guid containerID, Guid organisationID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<ContainerModel>> RetrieveContainerAsync(Guid enterpriseID, Guid containerID, string securityToken, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// The file name is passed separately because the stream itself carries no name. The upload
        /// targets one revision of a document.
        /// </summary>
        Task<OperationResults> UploadDocumentFileAsync(string fileName, Guid documentID, Guid revisionID, Stream content, string securityToken, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// inboxType picks which kind of entity to list. fromIndex pages the results, as it does
        /// for container contents.
        /// </summary>
        Task<OperationResults<IEnumerable<IEntitySummary>>> RetrieveInboxAsync(Guid containerID, EntityType inboxType, int fromIndex, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<TaskDetailsModel>> RetrieveTaskDetailsAsync(Guid taskID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<TaskPostDetailsModel>> RetrieveTaskPostDetailsAsync(Guid taskID, Guid taskPostID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<DiscussionDetailsModel>> RetrieveDiscussionDetailsAsync(Guid discussionID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults<DiscussionPostDetailsModel>> RetrieveDiscussionPostDetailsAsync(Guid discussionID, Guid discussionPostID, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults> CreateTaskAsync(Guid containerID, CreateTaskModel model, string securityToken, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Task and discussion uploads take no revision, unlike document uploads.
        /// </summary>
        Task<OperationResults> UploadTaskAttachmentFileAsync(string fileName, Guid taskID, Stream content, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults> UploadDiscussionAttachmentFileAsync(string fileName, Guid discussionID, Stream content, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults> CreateTaskPostAsync(Guid taskID, CreateTaskPostModel model, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults> CreateDiscussionAsync(Guid containerID, CreateDiscussionModel model, string securityToken, System.Threading.CancellationToken cancellationToken);

        Task<OperationResults> CreateDiscussionPostAsync(Guid discussionID, CreateDiscussionPostModel model, string securityToken, System.Threading.CancellationToken cancellationToken);

        string CurrentServerHostName { get; }
        Uri APIServerUri { get; }
        /// <summary>
        /// Both of the calls below return the same profile model. GetProfileAsync takes a loginId
        /// and an access token instead of a security token.
        /// </summary>
        Task<OperationResults<UserDetailProfileModel>> RetrieveUserDetailProfileAsync(Guid contextId, Guid profileId, string securityToken, System.Threading.CancellationToken cancellationToken);
        /// <summary>
        /// Takes no cancellation token, so it cannot be cancelled by the caller.
        /// </summary>
        Task<OperationResults<UserDetailProfileModel>> GetProfileAsync(Guid loginId, string accessToken);
        /// <summary>
        /// Takes no token or arguments and can be called before sign-in.
        /// </summary>
        Task<AuthService> GetAuthServiceAsync();
    }
}
