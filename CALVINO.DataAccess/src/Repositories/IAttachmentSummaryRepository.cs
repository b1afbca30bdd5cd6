/*
 * Contract for listing, upserting and pruning attachment summaries by container; the list method
 * returns DocumentSummaryModel while upserts take AttachmentSummaryModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALVINO.Core.Models;

namespace CALVINO.DataAccess.Repositories
{
    public interface IAttachmentSummaryRepository
    {
        Task<IEnumerable<DocumentSummaryModel>> GetDocumentsByVCAsync(Guid containerId);
        Task InsertOrUpdateAsync(AttachmentSummaryModel document);
        Task DeleteAllExceptAsync(Guid containerId, List<Guid> presentAttachmentIds);
    }
}
