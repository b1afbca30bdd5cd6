/*
 * Row for a cached file, keyed by FileId: one row per file, while several rows may share a
 * DocumentId or RevisionId.
 */
using System;
using SQLite;

namespace CALVINO.DataAccess.Repositories.PersistenceModels
{
    public class CachedPrimaryFile
    {
        public Guid DocumentId { get; set; }

        public Guid RevisionId { get; set; }

        [PrimaryKey]
        public Guid FileId { get; set; }

        public string Extension { get; set; }

        public DateTime DateModified { get; set; }

        public long Size { get; set; }

    }
}
