/*
 * Extends a post with its body, action fields, attachments, keywords, poster and parent id, all
 * settable so the details can be filled in place.
 */
using System;
using System.Collections.Generic;
using CALVINO.Core.Models;

namespace CALVINO.Core.Interfaces
{
    public interface IPostDetails : IPost
    {
        IEnumerable<AttachmentModel> Attachments { get; set; }
        IEnumerable<KeywordModel> Keywords { get; set; }

        string Action { get; set; }
        string ActionTo { get; set; }
        string Content { get; set; }

        Guid ParentID { get; set; }

        UserModel PostedBy { get; set; }
    }
}
