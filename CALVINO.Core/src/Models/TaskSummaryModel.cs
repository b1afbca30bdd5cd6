/*
 * A task row in a list, built by EntitySummaryBase from its JSON and sort position.
 */
using Newtonsoft.Json.Linq;

namespace CALVINO.Core.Models
{
    public class TaskSummaryModel : EntitySummaryBase
    {
        public TaskSummaryModel()
        {

        }

        public TaskSummaryModel(JToken json, int sortOrder) : base(json, sortOrder) { }

        public override EntityType EntityType { get { return EntityType.Task; } }
    }
}
