/*
 * Wraps a new discussion's ID as the EntityID of ICreateEntityResponse.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public class CreateDiscussionResponse : ICreateEntityResponse
    {
        public CreateDiscussionResponse(Guid discussionID)
        {
            EntityID = discussionID;
        }

        public Guid EntityID { get; set; }
    }

}
