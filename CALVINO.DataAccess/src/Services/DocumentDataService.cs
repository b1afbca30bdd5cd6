/*
 * Wraps the remote API calls for documents, revisions and their files, each preceded by the base
 * class authentication check and using the current user's token from ICoreContext. Every call runs
 * inside a telemetry timing scope named after the operation and tagged with the IDs involved. The
 * detail reads turn an unsuccessful result into null. The create and upload calls throw
 * CreateEntityException carrying the server message, so callers must handle both styles.
 */
using System;
using System.IO;
using System.Net.Http;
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
    public class DocumentDataService : DataServiceBase, IDocumentDataService
    {
        private readonly IAPIService _apiService;
        private readonly ICoreContext _coreContext;


        public DocumentDataService(
            IAPIService apiService,
            ICoreContext coreContext
            ):base(coreContext)
        {
            _apiService = apiService;
            _coreContext = coreContext;
        }

        public async Task<DocumentDetailsModel> DocumentDetails(Guid documentID, Guid parentID, CancellationToken cancellationToken)
        {
            // The check runs before CurrentUser.Token is read for the request below.
            EnsureIsAuthenticated();

            // Disposing the timing scope on every exit path, including the return inside try and
            // any thrown exception, makes the measured time span the whole awaited call.
            using (Telemetry.TrackTime("API DocumentDetails", new System.Collections.Generic.Dictionary<string, string>() { { "documentID", documentID.ToString() } }))
            {
                // Only HttpRequestException is caught, so a transport failure yields null just
                // like an unsuccessful result; cancellation and other exceptions still reach the
                // caller.
                try
                {
                    var result = await _apiService.RetrieveDocumentDetailsAsync(documentID, parentID, _coreContext.CurrentUser.Token, cancellationToken);
                    return result.Success ? result.Model : null;
                }
                catch (HttpRequestException)
                {
                    return null;
                }
            }
        }

        public async Task<RevisionDetailsModel> RevisionDetails(Guid documentID, Guid revisionID, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API RevisionDetails", new System.Collections.Generic.Dictionary<string, string>() { { "documentID", documentID.ToString() }, { "revisionID", revisionID.ToString() } }))
            {
                // Unlike DocumentDetails there is no catch here, so an HttpRequestException
                // propagates to the caller.
                var result = await _apiService.RetrieveRevisionDetailsAsync(documentID, revisionID, _coreContext.CurrentUser.Token, cancellationToken);
                return result.Success ? result.Model : null;
            }
        }

        public async Task<Stream> RevisionFile(Guid documentID, Guid revisionID, Guid contextID, Guid fileID, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API RevisionFile", new System.Collections.Generic.Dictionary<string, string>() { { "documentID", documentID.ToString() }, { "revisionID", revisionID.ToString() }, { "fileID", fileID.ToString() } }))
            {
                // The timing scope ends when the API call returns the stream, so reading the
                // stream afterwards is not included in the measurement.
                return await _apiService.RetrieveRevisionFileAsync(documentID, revisionID, contextID, fileID, _coreContext.CurrentUser.Token, cancellationToken);
            }
        }

        public async Task<byte[]> AttachmentFile(Guid headerID, Guid headerItemID, int type, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API AttachmentFile", new System.Collections.Generic.Dictionary<string, string>() { { "headerID", headerID.ToString() }, { "headerItemID", headerItemID.ToString() }, { "type", type.ToString() } }))
            {
                // The byte array from the API service is passed through unchanged; this method
                // adds no success check.
                return await _apiService.RetrieveAttachmentFileAsync(headerID, headerItemID, type, _coreContext.CurrentUser.Token, cancellationToken);
            }
        }

        public async Task<CreateRevisionResponse> CreateDocument(Guid containerID, CreateDocumentModel model, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            // model.Name is read for the tag, so a null model throws before any request is sent.
            using (Telemetry.TrackTime("API CreateDocument", new System.Collections.Generic.Dictionary<string, string>() { { "containerID", containerID.ToString() }, { "name", model.Name } }))
            {
                var response = await _apiService.CreateDocumentAsync(containerID, model, _coreContext.CurrentUser.Token, cancellationToken);

                if (!response.Success)
                    throw new CreateEntityException(response.Message);

                // ObjectID and ObjectChildID are nullable; a successful response missing either
                // one throws InvalidOperationException when .Value is read. They become the first
                // and second constructor arguments.
                return new CreateRevisionResponse(response.ObjectID.Value, response.ObjectChildID.Value);
            }
        }

        public async Task AddFileToDocument(Guid documentID, Guid revisionID, string fileName, Stream content, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API AddFileToDocument", new System.Collections.Generic.Dictionary<string, string>() { { "documentID", documentID.ToString() } }))
            {
                // A failed upload becomes a CreateEntityException, as in UploadDocumentFile below.
                var response = await _apiService.UploadDocumentFileAsync(fileName, documentID, revisionID, content, _coreContext.CurrentUser.Token, cancellationToken);

                // Only a failure throws; on success the returned IDs are discarded, which is the
                // difference between this method and UploadDocumentFile.
                if (!response.Success)
                    throw new CreateEntityException(response.Message);
            }
        }

        public async Task<CreateRevisionResponse> CreateRevision(Guid documentID, CreateDocumentModel model, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API CreateRevision", new System.Collections.Generic.Dictionary<string, string>() { { "documentID", documentID.ToString() } }))
            {
                // The revision is created against documentID, with the same success check and ID
                // extraction as CreateDocument.
                var response = await _apiService.CreateRevisionAsync(documentID, model, _coreContext.CurrentUser.Token, cancellationToken);

                if (!response.Success)
                    throw new CreateEntityException(response.Message);

                return new CreateRevisionResponse(response.ObjectID.Value, response.ObjectChildID.Value);
            }
        }

        public async Task<CreateFileResponse> UploadDocumentFile(string fileName, Guid documentID, Guid revisionID, Stream content, CancellationToken cancellationToken)
        {
            EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API UploadDocumentFile", new System.Collections.Generic.Dictionary<string, string>() { { "fileName", fileName }, { "documentID", documentID.ToString() }, { "revisionID", revisionID.ToString() } }))
            {
                var response = await _apiService.UploadDocumentFileAsync(fileName, documentID, revisionID, content, _coreContext.CurrentUser.Token, cancellationToken);

                if (!response.Success)
                    throw new CreateEntityException(response.Message);

                // Both IDs must be present on success, otherwise reading .Value throws
                // InvalidOperationException.
                return new CreateFileResponse(response.ObjectID.Value, response.ObjectChildID.Value);
            }
        }
    }
}
