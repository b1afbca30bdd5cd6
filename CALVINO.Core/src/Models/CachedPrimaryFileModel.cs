/*
 * Holds the document, revision and file IDs of a primary file with its extension, modification
 * time and 64-bit size.
 */
using System;

namespace CALVINO.Core.Models
{
	public class CachedPrimaryFileModel
	{
        public Guid DocumentId { get; set; }
		public Guid RevisionId { get; set; }
        public Guid FileId { get; set; }
		public string Extension { get; set; }
		public DateTime DateModified { get; set; }
		public Int64 Size { get; set; }

        public CachedPrimaryFileModel()
		{
		}
	}
}
