/*
 * Shared base for entities that carry posts, filled from one JSON object. The JToken constructor
 * copies scalar fields by key and parses the four identifier fields as GUIDs. It turns the
 * InternalRecipients, Keywords and CustomFields arrays into lists of UserModel, KeywordModel and
 * CustomFieldModel. Posts is not filled from JSON and is left for the caller to set, while derived
 * classes supply EntityType.
 */
namespace CALVINO.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json.Linq;

    using CALVINO.Core.Interfaces;

    public abstract class PostContainerDetailsBase : IEntityDetails
    {
        public PostContainerDetailsBase()
        { }

        public PostContainerDetailsBase(JToken json)
        {
            ID = Guid.Parse(json.Value<string>("ID"));
            CreatedBy = json.Value<string>("CreatedBy");
            // CreatedByID, CurrentThreadID and ParentID go through Guid.Parse like ID, so each
            // must be present and a valid GUID or construction throws.
            CreatedByID = Guid.Parse(json.Value<string>("CreatedByID"));
            CurrentThreadID = Guid.Parse(json.Value<string>("CurrentThreadID"));
            DateCreated = json.Value<DateTime>("DateCreated");
            DateDue = json.Value<DateTime>("DateDue");
            DateModified = json.Value<DateTime>("DateModified");
            Description = json.Value<string>("Description");
            DisableForwarding = json.Value<bool>("DisableForwarding");
            FullPath = json.Value<string>("FullPath");
            Name = json.Value<string>("Name");
            NoDueDate = json.Value<bool>("NoDueDate");
            ParentID = Guid.Parse(json.Value<string>("ParentID"));
            Priority = json.Value<string>("Priority");
            Private = json.Value<bool>("Private");
            ResponseRequired = json.Value<bool>("ResponseRequired");
            SendEmail = json.Value<bool>("SendEmail");
            // The JSON key InternalRecipients fills Recipients. All three arrays must be present,
            // because indexing a missing key gives null and Select would throw. ToList
            // materialises each projection once, so later enumeration does not rebuild the models.
            Recipients = json["InternalRecipients"].Select(x => new UserModel(x)).ToList();
            Keywords = json["Keywords"].Select(x => new KeywordModel(x)).ToList();
            CustomFields = json["CustomFields"].Select(x => new CustomFieldModel(x)).ToList();
        }

        public abstract EntityType EntityType { get; }

        public virtual Guid ID { get; set; }

        public virtual string CreatedBy { get; set; }

        public virtual Guid CreatedByID { get; set; }

        public virtual Guid CurrentThreadID { get; set; }

        public virtual DateTime DateCreated { get; set; }

        public virtual DateTime DateDue { get; set; }

        public virtual DateTime DateModified { get; set; }

        public virtual string Description { get; set; }

        public virtual bool DisableForwarding { get; set; }

        public virtual string FullPath { get; set; }

        public virtual string Name { get; set; }

        public virtual bool NoDueDate { get; set; }

        public virtual Guid ParentID { get; set; }

        public virtual string Priority { get; set; }

        public virtual bool Private { get; set; }

        public virtual bool ResponseRequired { get; set; }

        public virtual bool SendEmail { get; set; }

        public virtual IEnumerable<UserModel> Recipients { get; set; }

        public virtual IEnumerable<CustomFieldModel> CustomFields { get; set; }

        public virtual IEnumerable<KeywordModel> Keywords { get; set; }

        /// <summary>
        /// Posts is the only collection typed as a mutable IList, and the JSON constructor leaves
        /// it null.
        /// </summary>
        public virtual IList<IPost> Posts { get; set; }
    }
}
