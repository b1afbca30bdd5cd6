/*
 * Pairs a new post's ID with its discussion's ID, which ICreatePostResponse exposes as ParentID
 * and PostID.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public class CreateDiscussionPostResponse : ICreatePostResponse
    {
        public CreateDiscussionPostResponse(Guid discussionID, Guid postID)
        {
            ParentID = discussionID;
            PostID = postID;
        }

        public Guid ParentID { get; set; }


        public Guid PostID { get; set; }
    }
}
