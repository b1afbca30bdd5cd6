/*
 * Row linking a source header and revision to an item header and revision, keyed by AttachmentId;
 * the four link IDs carry no foreign keys.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace CALVINO.DataAccess.Repositories.PersistenceModels
{
    public class Attachment
    {
       [PrimaryKey]
        public Guid AttachmentId { get; set; }
        public Guid SourceHeaderId { get; set; }
        public Guid SourceRevisionId { get; set; }
        public Guid ItemHeaderId { get; set; }
        public Guid ItemRevisionId { get; set; }

    }
}
