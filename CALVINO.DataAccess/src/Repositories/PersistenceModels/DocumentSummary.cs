/*
 * Row for a document summary under a parent container ID, keyed by Id. Name uses NOCASE collation,
 * so ordering and comparisons ignore ASCII letter case. Size and DateRevised are text;
 * DateModified, Status, Organisation and DateRevised were added by migration 3.
 */
using System;
using SQLite;
using CALVINO.DataAccess.Constants;

namespace CALVINO.DataAccess.Repositories.PersistenceModels
{
    public class DocumentSummary
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public Guid ParentId { get; set; }
        [Collation(AppConstants.NoCaseCollation)]
        public string Name { get; set; }

        public string Author { get; set; }

        public string Size { get; set; }

        public string Description { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateModified { get; set; }

        public string RevisionRef { get; set; }

        public string Extension { get; set; }

        public Guid RevisionID { get; set; }
        public Guid FileID { get; set; }

        public string Status { get; set; }

        public string Organisation { get; set; }

        public String DateRevised { get; set; }

    }
}
