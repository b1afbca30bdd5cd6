/*
 * Pairs a document ID with a revision ID; both stay settable after construction, and no interface
 * is implemented.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public class CreateFileResponse
    {
        public CreateFileResponse(Guid documentID, Guid revisionID)
        {
            DocumentID = documentID;
            RevisionID = revisionID;
        }

        public Guid DocumentID { get; set; }

        public Guid RevisionID { get; set; }
    }
}
