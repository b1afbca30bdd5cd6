/*
 * Declares asynchronous storage of document summaries: listing by container Guid, lookup by
 * document Guid, an upsert, and a delete call that takes a container ID with a list of document
 * IDs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALVINO.Core.Models;

namespace CALVINO.DataAccess.Repositories
{
    public interface IDocumentSummaryRepository
    {
        Task<IEnumerable<DocumentSummaryModel>> GetDocumentsByContainerAsync(Guid containerId);

        Task<DocumentSummaryModel> GetDocumentByDocumentIDAsync(Guid documentId);

        Task InsertOrUpdateAsync(DocumentSummaryModel document);

        Task DeleteAllExceptAsync(Guid containerId, List<Guid> presentDocumentIds);
    }
}
