using System;
using Newtonsoft.Json.Linq;

namespace CALVINO.Core.Models
{
    /// <summary>
    /// A workflow a revision is in: { "ID": guid, "Name": string }.
    /// </summary>
    public class WorkflowModel
    {
        public WorkflowModel()
        {
        }

        public WorkflowModel(JToken json)
        {
            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("Name");
        }

        public Guid ID { get; set; }

        public string Name { get; set; }
    }
}
