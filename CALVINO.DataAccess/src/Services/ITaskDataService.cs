/*
 * Declares asynchronous task operations along the same lines as the discussion service: reading a
 * task or one of its posts, creating a task in a container or a post on a task, attaching a file
 * stream, and fetching an attachment as bytes.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core.Models;

using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Services
{
    public interface ITaskDataService
    {
        Task<TaskDetailsModel> TaskDetails(Guid taskID, CancellationToken cancellationToken);

        Task<TaskPostDetailsModel> TaskPostDetails(Guid taskID, Guid taskPostID, CancellationToken cancellationToken);

        Task<CreateTaskResponse> CreateTask(Guid containerID, CreateTaskModel model, CancellationToken cancellationToken);

        Task AddAttachmentToTask(Guid taskID, string fileName, Stream content, CancellationToken cancellationToken);

        Task<CreateTaskPostResponse> CreateTaskPost(Guid taskID, CreateTaskPostModel model, CancellationToken cancellationToken);

        /// <summary>
        /// Has the same signature as the document service's AttachmentFile: a header ID, a header
        /// item ID and an int type.
        /// </summary>
        Task<byte[]> AttachmentFile(Guid headerID, Guid headerItemID, int type, CancellationToken cancellationToken);
    }
}
