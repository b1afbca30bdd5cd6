/*
 * Builds a link record between a container and one item taken from JSON, giving each record a
 * newly generated sequential ID.
 */
using System;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Helpers;

namespace CALVINO.Core.Models
{
	public class AttachmentSummaryModel
	{
        public AttachmentSummaryModel()
        {
        }

        public AttachmentSummaryModel(Guid containerID, JToken json)
        {
            JToken fields = json["Fields"];

            // Without a "Fields" token nothing is set, so every ID stays Guid.Empty;
            // SourceRevisionId is Guid.Empty either way.
            if (fields != null)
            {
                AttachmentId = SequentialGuid.NewSequentialGuid();
                SourceHeaderId = containerID;
                SourceRevisionId = Guid.Empty;
                // Guid.Parse throws if the helper yields no valid GUID.
                ItemHeaderId = Guid.Parse(JsonHelper.GetFieldValue<string>(json, "ID"));
                ItemRevisionId = Guid.Parse(JsonHelper.GetFieldValue<string>(json, "RevisionID"));
            }
        }

        public Guid AttachmentId { get; set; }
        public Guid SourceHeaderId { get; set; }
        public Guid SourceRevisionId { get; set; }
        public Guid ItemHeaderId { get; set; }
        public Guid ItemRevisionId { get; set; }
    }
}
