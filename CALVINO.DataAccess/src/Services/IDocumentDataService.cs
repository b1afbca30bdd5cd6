/*
 * Declares asynchronous document operations: reading document and revision details, fetching a
 * revision file as a Stream or an attachment as bytes, creating a document or a new revision, and
 * uploading files. Creating a document and creating a revision share CreateDocumentModel and
 * CreateRevisionResponse, keyed by container ID and document ID respectively.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core.Models;

using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Services
{
    public interface IDocumentDataService
    {
        /// <summary>
        /// Needs the parent ID as well as the document ID.
        /// </summary>
        Task<DocumentDetailsModel> DocumentDetails(Guid documentID, Guid parentID, CancellationToken cancellationToken);

        Task<RevisionDetailsModel> RevisionDetails(Guid documentID, Guid revisionID, CancellationToken cancellationToken);

        /// <summary>
        /// Identifies the file by document, revision, context and file IDs together.
        /// </summary>
        Task<Stream> RevisionFile(Guid documentID, Guid revisionID, Guid contextID, Guid fileID, CancellationToken cancellationToken);

        Task<byte[]> AttachmentFile(Guid headerID, Guid headerItemID, int type, CancellationToken cancellationToken);

		Task<CreateRevisionResponse> CreateDocument(Guid containerID, CreateDocumentModel model, CancellationToken cancellationToken);

        Task<CreateRevisionResponse> CreateRevision(Guid documentID, CreateDocumentModel model, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a CreateFileResponse and takes the file name first, unlike AddFileToDocument
        /// below.
        /// </summary>
        Task<CreateFileResponse> UploadDocumentFile(string fileName, Guid documentID, Guid revisionID, Stream content, CancellationToken cancellationToken);

        Task AddFileToDocument(Guid documentID, Guid revisionID, string fileName, Stream content, CancellationToken cancellationToken);
    }
}
