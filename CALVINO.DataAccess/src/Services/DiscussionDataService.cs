/*
 * Reads discussions and their posts, creates new ones and uploads discussion attachments through
 * the remote API for the logged-in user. Each method runs the base authentication guard and makes
 * one API call with the current user's token inside a Telemetry.TrackTime block. The read methods
 * return null when the result reports failure. The create methods instead throw
 * CreateEntityException with the server's message, and on success they wrap the returned IDs in
 * response objects. The attachment upload passes the caller's stream through and reports nothing
 * back except exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.Core.Services;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Models;
using Obratra.Mobile.Telemetry;

namespace CALVINO.DataAccess.Services
{
    public class DiscussionDataService : DataServiceBase, IDiscussionDataService
    {
        private readonly IAPIService _apiService;
        /// <summary>
        /// Kept alongside the base class's private copy so the current user's token can be read for
        /// each API call.
        /// </summary>
        private readonly ICoreContext _coreContext;

        public DiscussionDataService(IAPIService apiService, ICoreContext coreContext)
            : base(coreContext)
        {
            _apiService = apiService;
            _coreContext = coreContext;
        }

        public async Task<DiscussionDetailsModel> DiscussionDetails(Guid discussionID, CancellationToken cancellationToken)
        {
            // Throws NotAuthenticatedException before any telemetry or API work when no user is
            // authenticated.
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API DiscussionDetails", new Dictionary<string, string>()
            {
                { "discussionID", discussionID.ToString() },
            }))
            {
                var result = await _apiService.RetrieveDiscussionDetailsAsync(discussionID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null, so callers must null-check.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<DiscussionPostDetailsModel> DiscussionPostDetails(Guid discussionID, Guid discussionPostID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API DiscussionPostDetails", new Dictionary<string, string>()
            {
                { "discussionID", discussionID.ToString() },
                { "discussionPostID", discussionPostID.ToString() },
            }))
            {
                var result = await _apiService.RetrieveDiscussionPostDetailsAsync(discussionID, discussionPostID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null, as with DiscussionDetails.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<CreateDiscussionResponse> CreateDiscussion(Guid containerID, CreateDiscussionModel model, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API CreateDiscussion", new Dictionary<string, string>()
            {
                { "containerID", containerID.ToString() },
                { "name", model.Name }
            }))
            {
                var response = await _apiService.CreateDiscussionAsync(containerID, model, _coreContext.CurrentUser.Token, cancellationToken);

                // Unlike the read methods, a failed creation becomes an exception carrying the
                // server's message instead of a null result.
                if (!response.Success)
                    throw new CreateEntityException(response.Message);

                // The new discussion's ID comes from ObjectID. Value throws
                // InvalidOperationException if a successful response has no ID.
                return new CreateDiscussionResponse(response.ObjectID.Value);
            }
        }

        public async Task<CreateDiscussionPostResponse> CreateDiscussionPost(Guid discussionID, CreateDiscussionPostModel model, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API CreateDiscussionPost", new Dictionary<string, string>()
            {
                { "discussionID", discussionID.ToString() },
            }))
            {
                var response = await _apiService.CreateDiscussionPostAsync(discussionID, model, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed post creation throws CreateEntityException with the server's message.
                if (!response.Success)
                    throw new CreateEntityException(response.Message);

                // ObjectID and ObjectChildID together identify the new post. Value throws
                // InvalidOperationException if either is missing from a successful response.
                return new CreateDiscussionPostResponse(response.ObjectID.Value, response.ObjectChildID.Value);
            }
        }

        public async Task AddAttachmentToDiscussion(Guid discussionID, string fileName, Stream content, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API AddAttachmentToDisucssion", new Dictionary<string, string>()
            {
                { "discussionID", discussionID.ToString() }
            }))
            {
                // This method does not dispose content, so the caller keeps ownership of the
                // stream. Nothing from the upload is read here, and only an exception from the
                // awaited call reaches the caller.
                await _apiService.UploadDiscussionAttachmentFileAsync(fileName, discussionID, content, _coreContext.CurrentUser.Token, cancellationToken);
            }
        }
    }
}
