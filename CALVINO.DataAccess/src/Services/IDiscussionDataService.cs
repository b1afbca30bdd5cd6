/*
 * Declares asynchronous discussion operations: reading a discussion or one of its posts, creating
 * a discussion in a container or a post in a discussion, and attaching a named file stream to a
 * discussion. Each create call takes a model and returns its own response type, while attaching
 * returns only a Task.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core.Models;

using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Services
{
    public interface IDiscussionDataService
    {
        Task<DiscussionDetailsModel> DiscussionDetails(Guid discussionID, CancellationToken cancellationToken);

        Task<DiscussionPostDetailsModel> DiscussionPostDetails(Guid discussionID, Guid discussionPostID, CancellationToken cancellationToken);

        Task<CreateDiscussionResponse> CreateDiscussion(Guid containerID, CreateDiscussionModel model, CancellationToken cancellationToken);

        Task<CreateDiscussionPostResponse> CreateDiscussionPost(Guid discussionID, CreateDiscussionPostModel model, CancellationToken cancellationToken);

        Task AddAttachmentToDiscussion(Guid discussionID, string fileName, Stream content, CancellationToken cancellationToken);
    }
}
