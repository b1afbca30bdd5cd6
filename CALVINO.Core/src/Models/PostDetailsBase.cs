/*
 * Shared base for a single post read from JSON. The constructor copies the text and date fields,
 * parses ID and ParentID as GUIDs, builds the poster from the nested PostedBy object and lists
 * Attachments and Keywords. Derived classes supply EntityType.
 */
namespace CALVINO.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json.Linq;

    using CALVINO.Core.Interfaces;

    public abstract class PostDetailsBase : IEntityDetails, IPostDetails
    {
        public PostDetailsBase()
        { }

        public PostDetailsBase(JToken json)
        {
            ID = Guid.Parse(json.Value<string>("ID"));
            Action = json.Value<string>("Action");
            ActionTo = json.Value<string>("ActionTo");
            Content = json.Value<string>("Content");
            DatePosted = json.Value<DateTime>("DatePosted");
            ParentID = Guid.Parse(json.Value<string>("ParentID"));
            // PostedBy is a nested object, not an array, so it maps straight to one UserModel.
            PostedBy = new UserModel(json["PostedBy"]);
            Reference = json.Value<string>("Reference");
            // Attachments and Keywords must both exist in the JSON, since Select over a missing
            // key's null would throw.
            Attachments = json["Attachments"].Select(x => new AttachmentModel(x)).ToList();
            Keywords = json["Keywords"].Select(x => new KeywordModel(x)).ToList();
        }

        public abstract EntityType EntityType { get; }

        public virtual Guid ID { get; set; }

        public virtual string Action { get; set; }

        public virtual string ActionTo { get; set; }

        public virtual string Content { get; set; }

        public virtual DateTime DatePosted { get; set; }

        public virtual Guid ParentID { get; set; }

        public virtual UserModel PostedBy { get; set; }

        public virtual string Reference { get; set; }

        /// <summary>
        /// Name has no setter and always mirrors Reference, so changing Reference changes Name too.
        /// </summary>
        public virtual string Name { get { return Reference; } }

        public virtual IEnumerable<AttachmentModel> Attachments { get; set; }

        public virtual IEnumerable<KeywordModel> Keywords { get; set; }
    }
}
