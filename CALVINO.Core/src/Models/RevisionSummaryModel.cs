/*
 * Lightweight revision record built from a JSON token holding only ID, Reference and DateCreated.
 * Guid.Parse requires a valid ID, Name mirrors Reference and EntityType is always Revision.
 */
namespace CALVINO.Core.Models
{
    using System;
	using Newtonsoft.Json.Linq;
	using CALVINO.Core.Interfaces;

    public class RevisionSummaryModel : IRevision
	{
		public RevisionSummaryModel()
		{ }

		public RevisionSummaryModel(JToken json)
		{
			ID = Guid.Parse(json.Value<string>("ID"));
			Reference = json.Value<string>("Reference");
			DateCreated = json.Value<DateTime>("DateCreated");
		}

		public Guid ID { get; set; }

		public string Reference { get; set; }

		public DateTime DateCreated { get; set; }

		public string Name { get { return Reference; } }

		public EntityType EntityType { get { return EntityType.Revision; } }
	}
}
