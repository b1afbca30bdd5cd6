/*
 * Holds the full details of one revision as read from a JSON service response.
 * CreateRevisionDetailsModelResults parses the body and builds the result from the HTTP status and
 * the first OperationResults entry. On success it builds the model from the first RevisionInfos
 * entry only. The JToken constructor maps scalars, three nested objects and six arrays, and
 * PrimaryFile then looks up, among the loaded files, the one whose ID matches PrimaryFileID.
 */
namespace CALVINO.Core.Models
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using Newtonsoft.Json.Linq;
	using CALVINO.Core.Interfaces;
	using CALVINO.Core.Services;

    public class RevisionDetailsModel : IEntityDetails, IRevision
    {
        public RevisionDetailsModel()
        { }

        public RevisionDetailsModel(JToken json)
        {
            ID = Guid.Parse(json.Value<string>("ID"));
            DateCreated = json.Value<DateTime>("DateCreated");
            // DefaultStatus and Status are separate nested objects, each turned into its own
            // StatusModel.
            DefaultStatus = new StatusModel(json["DefaultStatus"]);
            EmailRecipients = json.Value<bool>("EmailRecipients");
            Notes = json.Value<string>("Notes");
            ParentID = Guid.Parse(json.Value<string>("ParentID"));
            Private = json.Value<bool>("Private");
            Reference = json.Value<string>("Reference");
            Status = new StatusModel(json["Status"]);
            Author = new UserModel(json["Author"]);
            DateAuthored = json.Value<DateTime>("DateAuthored");
            DateModified = json.Value<DateTime>("DateModified");
            PercentComplete = json.Value<int>("PercentComplete");
            // PrimaryFileID goes through Guid.Parse like ID and ParentID, so it must be present
            // and valid even when the revision has no files.
            PrimaryFileID = Guid.Parse(json.Value<string>("PrimaryFileID"));
            State = json.Value<string>("State");
            // All six arrays (AvailableStatuses, Keywords, Files, CustomFields,
            // InternalRecipients, Workflows) must exist in the JSON, since Select on a missing
            // key's null would throw. ToList fixes each list at construction.
            AvailableStatuses = json["AvailableStatuses"].Select(x => new StatusModel(x)).ToList();
            Keywords = json["Keywords"].Select(x => new KeywordModel(x)).ToList();
            Files = json["Files"].Select(x => new FileModel(x)).ToList();
            CustomFields = json["CustomFields"].Select(x => new CustomFieldModel(x)).ToList();
            InternalRecipients = json["InternalRecipients"].Select(x => new UserModel(x)).ToList();
            Workflows = json["Workflows"].Select(x => new WorkflowModel(x)).ToList();
        }

        public Guid ID { get; set; }

        public IEnumerable<StatusModel> AvailableStatuses { get; set; }

        public IEnumerable<KeywordModel> Keywords { get; set; }

        public IEnumerable<WorkflowModel> Workflows { get; set; }

        public DateTime DateCreated { get; set; }

        public StatusModel DefaultStatus { get; set; }

        public bool EmailRecipients { get; set; }

        public string Notes { get; set; }

        public Guid ParentID { get; set; }

        public bool Private { get; set; }

        public string Reference { get; set; }

        public StatusModel Status { get; set; }

        public UserModel Author { get; set; }

        public DateTime DateAuthored { get; set; }

        public DateTime DateModified { get; set; }

        public IEnumerable<FileModel> Files { get; set; }

        public IEnumerable<CustomFieldModel> CustomFields { get; set; }

        public IEnumerable<UserModel> InternalRecipients { get; set; }

        public int PercentComplete { get; set; }

        public Guid PrimaryFileID { get; set; }

        public string State { get; set; }

        public string Name { get { return Reference; } }

        public EntityType EntityType { get { return EntityType.Revision; } }

        public static OperationResults<RevisionDetailsModel> CreateRevisionDetailsModelResults(HttpStatusCode statusCode, string data)
        {
            var jObject = JObject.Parse(data);
            var jResult = jObject["OperationResults"].FirstOrDefault();
            var results = new OperationResults<RevisionDetailsModel>(statusCode, jResult);

            if (results.Success)
            {
                // A successful response is expected to carry at least one RevisionInfos entry, and
                // any entries after the first are ignored.
                var jRevision = jObject["RevisionInfos"].FirstOrDefault();
                results.Model = new RevisionDetailsModel(jRevision);
            }
            return results;
        }

        /// <summary>
        /// Returns the primary file of this revision. If there is no primary file, returns null.
        /// </summary>
        public FileModel PrimaryFile
        {
            get
            {
                // Matching is by ID. With files A and B and PrimaryFileID equal to B's ID, the
                // getter returns B. If no file has that ID the result is also null, and with
                // duplicate IDs the first match wins.
                if (Files != null && Files.Any())
                    return Files.Where(x => x.ID == PrimaryFileID).FirstOrDefault();
                return null;
            }
        }
    }
}
