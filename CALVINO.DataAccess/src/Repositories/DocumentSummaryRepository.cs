/*
 * Reads and writes rows of the DocumentSummary table, converting field by field between the Core
 * DocumentSummaryModel and the persistence row. Callers can list a container's documents sorted by
 * name, fetch one by ID, upsert one, or remove a container's rows that are missing from a fresh ID
 * list. Both mapping methods name every column, so a new column needs an entry in each.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Constants;
using CALVINO.DataAccess.Enums;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Repositories.PersistenceModels;

namespace CALVINO.DataAccess.Repositories
{
    public class DocumentSummaryRepository : BaseRepository, IDocumentSummaryRepository
    {

        public DocumentSummaryRepository(ISqliteProvider provider) : base(provider) { }

        /// <summary>
        /// Name uses NOCASE collation, so the sort ignores ASCII letter case; the Select is lazy,
        /// so each enumeration maps the rows again.
        /// </summary>
        public async Task<IEnumerable<DocumentSummaryModel>> GetDocumentsByContainerAsync(Guid containerId)
        {
            var documents = await SqliteAsyncConnection.Table<DocumentSummary>()
                .Where(d => d.ParentId == containerId)
                .OrderBy(d => d.Name)
                .ToListAsync();

            return documents.Select(PersistenceToDocumentSummaryModel);
        }

        public async Task<DocumentSummaryModel> GetDocumentByDocumentIDAsync(Guid documentID)
        {
            // Id is the primary key, so at most one row matches.
            var document = await SqliteAsyncConnection.Table<DocumentSummary>()
                .Where(d => d.Id == documentID)
                .FirstOrDefaultAsync();

            if (document == null)
            {
                return null;
            }

            return PersistenceToDocumentSummaryModel(document);
        }

        /// <summary>
        /// Copies every column straight across, with no defaults filled in.
        /// </summary>
        private DocumentSummaryModel PersistenceToDocumentSummaryModel(DocumentSummary persistence)
        {
            return new DocumentSummaryModel()
            {
                ID = persistence.Id,
                ParentID = persistence.ParentId,
                Author = persistence.Author,
                Name = persistence.Name,
                Description = persistence.Description,
                DateCreated = persistence.DateCreated,
                RevisionRef = persistence.RevisionRef,
                FileID = persistence.FileID,
                Extension = persistence.Extension,
                RevisionID = persistence.RevisionID,
                Size = persistence.Size,
                Status = persistence.Status,
                Organisation = persistence.Organisation,
                DateModified = persistence.DateModified,
                DateRevised = persistence.DateRevised
            };
        }

        /// <summary>
        /// InsertOrReplace keys on Id, so it replaces any existing row with the same Id whole, and
        /// null or default fields in document overwrite the stored values.
        /// </summary>
        public async Task InsertOrUpdateAsync(DocumentSummaryModel document)
        {
            await SqliteAsyncConnection.InsertOrReplaceAsync(DocumentSummaryModelToPersistence(document));
        }

        private DocumentSummary DocumentSummaryModelToPersistence(DocumentSummaryModel model)
        {
            return new DocumentSummary()
            {
                Id = model.ID,
                ParentId = model.ParentID,
                Author = model.Author,
                Name = model.Name,
                Size = model.Size,
                Description = model.Description,
                DateCreated = model.DateCreated,
                RevisionRef = model.RevisionRef,
                FileID = model.FileID,
                Extension = model.Extension,
                RevisionID = model.RevisionID,
                Status = model.Status,
                Organisation = model.Organisation,
                DateModified = model.DateModified,
                DateRevised = model.DateRevised
            };
        }

        public async Task DeleteAllExceptAsync(Guid containerId, List<Guid> presentDocumentIds)
        {
            // sqlite-net turns Contains on the list into an IN clause. For example, with rows A, B
            // and C under containerId and presentDocumentIds [A, C], only B is selected for
            // deletion.
            var toDelete = await SqliteAsyncConnection.Table<DocumentSummary>()
                .Where(d => d.ParentId == containerId && !presentDocumentIds.Contains(d.Id))
                .ToListAsync();

            // Rows are deleted one at a time outside a transaction, so a failure part-way keeps
            // the earlier deletions.
            foreach (var doc in toDelete)
            {
                await SqliteAsyncConnection.DeleteAsync(doc);
            }
        }
    }
}
