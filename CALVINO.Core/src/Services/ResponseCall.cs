/*
 * Internal enumeration naming each kind of API call or response within the core assembly. Values
 * after the first are implicit, each one more than the one before, so Profile is 41 and
 * AuthService 42; inserting a member shifts the numbers of all later members.
 */
namespace CALVINO.Core.Services
{
    internal enum ResponseCall
    {
        /// <summary>
        /// Starting at 1 leaves 0 unused, so a default ResponseCall matches no member.
        /// </summary>
        AvailableEnterprises = 1,
        SubContainers,
        ContainerAll,
        ContainerDocuments,
        ContainerTasks,
        ContainerDiscussions,
        ContainerKeywords,
        DirectoryContacts,
        DirectoryOrganisations,
        DocumentDetail,
        RevisionDetail,
        TaskDetail,
        DiscussionDetail,
        ModelData,
        PostDetail,
        Attachment,
        SentData,
        CreateTask,
        CreateTaskPost,
        CreateDiscussion,
        CreateDiscussionPost,
        DirectoryContactDetail,
        DirectoryOrganisationDetail,
        SecureTokenService,
        CreateDocument,
        ContainerSummary,
        SearchResults,
        FYADocuments,
        FYADiscussions,
        FYATasks,
        CreateRevision,
        ContainerCustomFields,
        ContainerStatuses,
        ContainerUsers,
        RevisionFile,
        UploadDocumentFile,
        UploadTaskAttachment,
        UploadDiscussionAttachment,
        DiscussionPostDetail,
        UserDetailProfile,
        Profile,
        AuthService
    }
}
