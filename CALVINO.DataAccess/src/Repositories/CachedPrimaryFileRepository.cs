/*
 * Stores records of cached primary files per document in the local SQLite CachedPrimaryFile table
 * and maps them to and from CachedPrimaryFileModel. Reads filter by document ID or file ID and
 * pass each row through one mapper that turns a missing row into null. Writes and deletes build a
 * fresh persistence row from the model, so a delete matches on the key fields copied into that new
 * row.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Repositories.PersistenceModels;

namespace CALVINO.DataAccess.Repositories
{
    public class CachedPrimaryFileRepository : BaseRepository, ICachedPrimaryFileRepository
    {
        public CachedPrimaryFileRepository(ISqliteProvider sqliteProvider) : base(sqliteProvider)
        {
        }

        public async Task<CachedPrimaryFileModel> GetLatestCachedPrimaryFileForDocument(Guid documentId)
        {
            // The newest row by DateModified is taken; rows with equal DateModified values have no
            // set order between them, and a document with no cached files gives null.
            var latest = await SqliteAsyncConnection.Table<CachedPrimaryFile>()
                .Where(h => h.DocumentId == documentId)
                .OrderByDescending(h => h.DateModified)
                .FirstOrDefaultAsync();

            return PersistenceToCachedPrimaryFileModel(latest);
        }

        public async Task<IEnumerable<CachedPrimaryFileModel>> GetCachedAllFilesForDocument(Guid documentId)
        {
            var cachedFiles = await SqliteAsyncConnection.Table<CachedPrimaryFile>()
                .Where(h => h.DocumentId == documentId)
                .ToListAsync();

            // Select is deferred, so the mapping runs again, making new model objects, each time
            // the result is enumerated; a document with no rows gives an empty sequence.
            return cachedFiles.Select(PersistenceToCachedPrimaryFileModel);
        }

        public async Task<CachedPrimaryFileModel> GetCachedPrimaryFileByFileID(Guid fileID)
        {
            // With no ordering, if several rows share a FileId, the first one SQLite returns is
            // used; no match maps to null.
            var cachedFile = await SqliteAsyncConnection.Table<CachedPrimaryFile>().Where(h => h.FileId == fileID).FirstOrDefaultAsync();

            return PersistenceToCachedPrimaryFileModel(cachedFile);
        }

        public async Task InsertOrUpdateAsync(CachedPrimaryFileModel cachedPrimaryFileModel)
        {
            // InsertOrReplace overwrites any row with the same primary key, so one call serves
            // both insert and update.
            await SqliteAsyncConnection.InsertOrReplaceAsync(CachedPrimaryFileModelToPersistence(cachedPrimaryFileModel));
        }

        public async Task Delete(IEnumerable<CachedPrimaryFileModel> cachedPrimaryFileModels)
        {
            // Each model is deleted with a separate statement and no transaction, so an exception
            // partway leaves the earlier deletes in place.
            foreach (var cachedPrimaryFileModel in cachedPrimaryFileModels)
            {
                await SqliteAsyncConnection.DeleteAsync(CachedPrimaryFileModelToPersistence(cachedPrimaryFileModel));
            }
        }

        public async Task Delete(CachedPrimaryFileModel cachedPrimaryFileModel)
        {
            await SqliteAsyncConnection.DeleteAsync(CachedPrimaryFileModelToPersistence(cachedPrimaryFileModel));
        }

        private CachedPrimaryFile CachedPrimaryFileModelToPersistence(CachedPrimaryFileModel cachedPrimaryFileModel)
        {
            return new CachedPrimaryFile()
            {
                DocumentId = cachedPrimaryFileModel.DocumentId,
                RevisionId = cachedPrimaryFileModel.RevisionId,
                FileId = cachedPrimaryFileModel.FileId,
                Extension = cachedPrimaryFileModel.Extension,
                DateModified = cachedPrimaryFileModel.DateModified,
                Size = cachedPrimaryFileModel.Size,
            };
        }

        private CachedPrimaryFileModel PersistenceToCachedPrimaryFileModel(CachedPrimaryFile persistence)
        {
            // This check lets the FirstOrDefault lookups above hand an empty result through as
            // null instead of throwing.
            if (persistence == null)
                return null;

            return new CachedPrimaryFileModel()
            {
                DocumentId = persistence.DocumentId,
                RevisionId = persistence.RevisionId,
                FileId = persistence.FileId,
                Extension = persistence.Extension,
                DateModified = persistence.DateModified,
                Size = persistence.Size,
            };
        }
    }
}
