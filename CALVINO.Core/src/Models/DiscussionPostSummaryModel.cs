/*
 * Holds a lightweight discussion post read from one JSON token, the form used for the post list
 * inside DiscussionDetailsModel.
 */
using System;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class DiscussionPostSummaryModel : IDiscussionPost
    {
        public DiscussionPostSummaryModel()
        {

        }

        /// <summary>
        /// ID and PostedByID go through Guid.Parse, which throws when either key is absent or not a
        /// GUID.
        /// </summary>
        public DiscussionPostSummaryModel(JToken json)
        {
            ID = Guid.Parse(json.Value<string>("ID"));
            Reference = json.Value<string>("Reference");
            DatePosted = json.Value<DateTime>("DatePosted");
            HasAttachments = json.Value<bool>("HasAttachments");
            PostedBy = json.Value<string>("PostedBy");
            PostedByID = Guid.Parse(json.Value<string>("PostedByID"));
        }

        public Guid ID { get; set; }

        public bool HasAttachments { get; set; }

        public string PostedBy { get; set; }

        public Guid PostedByID { get; set; }

        public string Reference { get; set; }

        public DateTime DatePosted { get; set; }

        /// <summary>
        /// Name has no storage of its own: it mirrors Reference, so changing Reference changes the
        /// Name shown.
        /// </summary>
        public string Name { get { return Reference; } }

        public EntityType EntityType { get { return EntityType.DiscussionPost; } }
    }
}
