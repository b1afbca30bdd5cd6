/*
 * Contract for cached file records of documents: fetch the latest one or all of them for a
 * document, look one up by file ID, upsert one, and delete one or many.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALVINO.Core.Models;


namespace CALVINO.DataAccess.Repositories
{
    public interface ICachedPrimaryFileRepository
    {
        Task<CachedPrimaryFileModel> GetLatestCachedPrimaryFileForDocument(Guid documentId);

        Task<IEnumerable<CachedPrimaryFileModel>> GetCachedAllFilesForDocument(Guid documentId);

        Task InsertOrUpdateAsync(CachedPrimaryFileModel cachedPrimaryFileModel);

        Task Delete(IEnumerable<CachedPrimaryFileModel> cachedPrimaryFileModels);

        Task Delete(CachedPrimaryFileModel cachedPrimaryFileModel);

        Task<CachedPrimaryFileModel> GetCachedPrimaryFileByFileID(Guid fileID);


	}
}
