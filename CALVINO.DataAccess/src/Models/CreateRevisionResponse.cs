/*
 * Same shape as CreateFileResponse: a document ID and a revision ID, both settable after
 * construction.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public class CreateRevisionResponse
    {
        public CreateRevisionResponse(Guid documentID, Guid revisionID)
        {
            DocumentID = documentID;
            RevisionID = revisionID;
        }

        public Guid DocumentID { get; set; }

        public Guid RevisionID { get; set; }
    }
}
