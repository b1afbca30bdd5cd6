/*
 * Keeps the local SQLite table of Attachment links between a container header and document items,
 * and reads the DocumentSummary rows reached through those links. Inserts skip any link whose
 * source header and item revision pair already exists. Pruning drops a container's links whose
 * item revision is missing from a supplied list, so a caller can insert each current link and then
 * prune the rest.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Repositories.PersistenceModels;

namespace CALVINO.DataAccess.Repositories
{
    public class AttachmentSummaryRepository : BaseRepository, IAttachmentSummaryRepository
    {
        public AttachmentSummaryRepository(ISqliteProvider provider) : base(provider)
        {
        }


        public async Task<IEnumerable<DocumentSummaryModel>> GetDocumentsByVCAsync(Guid containerId)
        {
            // The join matches DocumentSummary.Id to Attachment.ItemHeaderId and filters on
            // SourceHeaderId, so a document linked more than once to the same container is
            // returned once per link; rows come back sorted by document name.
            return await SqliteAsyncConnection.QueryAsync<DocumentSummaryModel>("select D.* from DocumentSummary D inner join Attachment A on D.Id = A.ItemHeaderId where A.SourceHeaderId = ? Order By D.Name", containerId);
        }

        public async Task InsertOrUpdateAsync(AttachmentSummaryModel document)
        {
            // The lookup key is the pair of source header and item revision; when a row with that
            // pair exists nothing is written, so new AttachmentId or SourceRevisionId values on
            // the model are not stored.
            var existing = await SqliteAsyncConnection.FindAsync<Attachment>(p => p.SourceHeaderId == document.SourceHeaderId & p.ItemRevisionId == document.ItemRevisionId);
            if (existing == null)
            {
                await SqliteAsyncConnection.InsertOrReplaceAsync(AttachmentSummaryModelToPersistence(document));
            }
        }

        private Attachment AttachmentSummaryModelToPersistence(AttachmentSummaryModel model)
        {
            return new Attachment()
            {
                AttachmentId = model.AttachmentId,
                SourceHeaderId = model.SourceHeaderId,
                SourceRevisionId = model.SourceRevisionId,
                ItemHeaderId = model.ItemHeaderId,
                ItemRevisionId = model.ItemRevisionId,
            };
        }

        public async Task DeleteAllExceptAsync(Guid containerId, List<Guid> presentAttachmentIds)
        {
            // The list holds item revision IDs, matched against ItemRevisionId; an empty list
            // selects every link of the container, and each row is then deleted with its own
            // statement.
            var toDelete = await SqliteAsyncConnection.Table<Attachment>().Where(d => d.SourceHeaderId == containerId && !presentAttachmentIds.Contains(d.ItemRevisionId)).ToListAsync();
            foreach (var doc in toDelete)
            {
                await SqliteAsyncConnection.DeleteAsync(doc);
            }
        }
    }
}
