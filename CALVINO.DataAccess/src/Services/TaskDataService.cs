/*
 * Wraps the remote API calls for tasks, task posts and their attachments in the same pattern as
 * the document service: authentication check, telemetry timing scope tagged with the IDs, and the
 * current user's token. Detail reads give null on an unsuccessful result, while CreateTask and
 * CreateTaskPost throw CreateEntityException with the server message. No exception is caught here,
 * so transport failures and cancellation reach callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Obratra.Mobile.Telemetry;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.Core.Services;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Services
{
    public class TaskDataService : DataServiceBase, ITaskDataService
    {
        private readonly IAPIService _apiService;
        private readonly ICoreContext _coreContext;


        public TaskDataService(
            IAPIService apiService,
            ICoreContext coreContext
            ) : base(coreContext)
        {
            _apiService = apiService;
            _coreContext = coreContext;
        }

        public async Task<TaskDetailsModel> TaskDetails(Guid taskID, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API TaskDetails", new System.Collections.Generic.Dictionary<string, string>() { { "taskID", taskID.ToString() } }))
            {
                var result = await _apiService.RetrieveTaskDetailsAsync(taskID, _coreContext.CurrentUser.Token, cancellationToken);
                // An unsuccessful result yields null, so callers cannot tell a missing task from a
                // refused request.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<TaskPostDetailsModel> TaskPostDetails(Guid taskID, Guid taskPostID, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API TaskPostDetails", new System.Collections.Generic.Dictionary<string, string>() { { "taskID", taskID.ToString() }, { "taskPostID", taskPostID.ToString() } }))
            {
                var result = await _apiService.RetrieveTaskPostDetailsAsync(taskID, taskPostID, _coreContext.CurrentUser.Token, cancellationToken);
                return result.Success ? result.Model : null;
            }
        }

        public async Task<CreateTaskResponse> CreateTask(Guid containerID, CreateTaskModel model, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            // model.Name is read for the tag, so a null model throws before the request.
            using (Telemetry.TrackTime("API CreateTask", new System.Collections.Generic.Dictionary<string, string>() { { "containerID", containerID.ToString() }, { "name", model.Name } }))
            {
                var response = await _apiService.CreateTaskAsync(containerID, model, _coreContext.CurrentUser.Token, cancellationToken);

                if (!response.Success)
                    throw new CreateEntityException(response.Message);

                // Only ObjectID is used; a successful response without it throws
                // InvalidOperationException on .Value.
                return new CreateTaskResponse(response.ObjectID.Value);
            }
        }

        public async Task AddAttachmentToTask(Guid taskID, string fileName, Stream content, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API AddAttachmentToTask", new System.Collections.Generic.Dictionary<string, string>() { { "taskID", taskID.ToString() } }))
            {
                // No success check is made here, unlike the create calls; the method completes as
                // soon as the awaited upload does.
                await _apiService.UploadTaskAttachmentFileAsync(fileName, taskID, content, _coreContext.CurrentUser.Token, cancellationToken);
            }
        }

        public async Task<CreateTaskPostResponse> CreateTaskPost(Guid taskID, CreateTaskPostModel model, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API CreateTaskPost", new System.Collections.Generic.Dictionary<string, string>() { { "taskID", taskID.ToString() } }))
            {
                var response = await _apiService.CreateTaskPostAsync(taskID, model, _coreContext.CurrentUser.Token, cancellationToken);

                if (!response.Success)
                    throw new CreateEntityException(response.Message);

                // The task post response needs both ObjectID and ObjectChildID to have values;
                // either missing throws InvalidOperationException.
                return new CreateTaskPostResponse(response.ObjectID.Value, response.ObjectChildID.Value);
            }
        }

        public async Task<byte[]> AttachmentFile(Guid headerID, Guid headerItemID, int type, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API AttachmentFile", new System.Collections.Generic.Dictionary<string, string>() { { "headerID", headerID.ToString() }, { "headerItemID", headerItemID.ToString() }, { "type", type.ToString() } }))
            {
                // This is the same call and telemetry name as DocumentDataService.AttachmentFile,
                // so timings from both services are recorded under one name.
                return await _apiService.RetrieveAttachmentFileAsync(headerID, headerItemID, type, _coreContext.CurrentUser.Token, cancellationToken);
            }
        }

    }
}
