/*
 * Represents a discussion row in summary lists; EntitySummaryBase does all JSON reading, and only
 * the entity type is set here.
 */
using Newtonsoft.Json.Linq;

namespace CALVINO.Core.Models
{
    public class DiscussionSummaryModel : EntitySummaryBase
    {
        public DiscussionSummaryModel()
        {

        }

        public DiscussionSummaryModel(JToken json, int sortOrder) : base(json, sortOrder) { }

        public override EntityType EntityType { get { return EntityType.Discussion; } }
    }
}
