/*
 * Exposes a post ID and its parent's ID, both settable.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public interface ICreatePostResponse
    {
        Guid ParentID { get; set; }
        Guid PostID { get; set; }
    }
}
