/*
 * Pairs a new post's ID with its task's ID, which ICreatePostResponse exposes as ParentID and
 * PostID.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public class CreateTaskPostResponse : ICreatePostResponse
    {
        public CreateTaskPostResponse(Guid taskID, Guid postID)
        {
            ParentID = taskID;
            PostID = postID;
        }

        public Guid ParentID { get; set; }


        public Guid PostID { get; set; }
    }
}
