/*
 * Serves as the shared base for entity summary rows and can read two JSON shapes. One is a
 * search-style item whose values sit in a Fields collection, read through
 * JsonHelper.GetFieldValue; the other is a flat item read by key. Text values are HTML-decoded,
 * and both paths end by building FormattedRevisionDescription and storing the caller's sort order.
 * Subclasses only supply EntityType, and CreateInboxModelResults turns an inbox reply into
 * summaries, keeping document items only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public abstract class EntitySummaryBase : IEntitySummary
    {
        public EntitySummaryBase()
        {

        }

        /// <summary>
        /// Whether a Fields token is present picks the branch. GetFieldValue is given the whole
        /// item rather than the Fields token, so the lookup inside Fields is left to JsonHelper.
        /// </summary>
        public EntitySummaryBase(JToken json, int sortOrder)
        {
            var fields = json["Fields"];

            if (fields != null)
            {
                Author = WebUtility.HtmlDecode(JsonHelper.GetFieldValue<string>(json, "Author"));
                Name = WebUtility.HtmlDecode(JsonHelper.GetFieldValue<string>(json, "Name"));
                DateCreated = JsonHelper.GetFieldValue<DateTime>(json, "DateCreated");
                DateModified = JsonHelper.GetFieldValue<DateTime>(json, "DateModified");
                Description = WebUtility.HtmlDecode(JsonHelper.GetFieldValue<string>(json, "Description"));
                Extension = JsonHelper.GetFieldValue<string>(json, "Extension");
                // Each of the four Guid.Parse calls throws if the value found for its field is not
                // a GUID.
                ID = Guid.Parse(JsonHelper.GetFieldValue<string>(json, "ID"));
                RevisionID = Guid.Parse(JsonHelper.GetFieldValue<string>(json, "RevisionID"));
                FileID = Guid.Parse(JsonHelper.GetFieldValue<string>(json, "FileID"));
                RevisionRef = WebUtility.HtmlDecode(JsonHelper.GetFieldValue<string>(json, "RevisionRef"));
                ParentID = Guid.Parse(JsonHelper.GetFieldValue<string>(json, "ParentId"));
                ParentName = WebUtility.HtmlDecode(JsonHelper.GetFieldValue<string>(json, "ParentName"));
                HasBeenRead = JsonHelper.GetFieldValue<bool>(json, "HasBeenRead");
                Size = JsonHelper.GetFieldValue<string>(json, "Size");
                Status = WebUtility.HtmlDecode(JsonHelper.GetFieldValue<string>(json, "Status"));
                Organisation = WebUtility.HtmlDecode(JsonHelper.GetFieldValue<string>(json, "OwnerOrganisationName"));
                // DateRevised repeats the DateModified lookup and formats it with the current
                // culture's short date pattern.
                DateRevised = JsonHelper.GetFieldValue<DateTime>(json, "DateModified").ToString("d");
            }
            else 
            {
                // Flat items take the reference from CurrentRevisionRef and are the only ones that
                // set State, so IsOverdue and IsClosed stay false for search items. Author,
                // Extension, RevisionID, FileID and ParentID are not read here and keep their
                // defaults.
                RevisionRef = WebUtility.HtmlDecode(json.Value<string>("CurrentRevisionRef"));
                DateCreated = json.Value<DateTime>("DateCreated");
                DateModified = json.Value<DateTime>("DateModified");
                Description = WebUtility.HtmlDecode(json.Value<string>("Description"));
                ID = Guid.Parse(json.Value<string>("ID"));
                State = json.Value<string>("State");
                Name = WebUtility.HtmlDecode(json.Value<string>("Name"));
                HasBeenRead = false;
                Size = json.Value<string>("Size");
                DateRevised = DateModified.ToString("d");
                Status = WebUtility.HtmlDecode(json.Value<string>("Status"));
                Organisation = WebUtility.HtmlDecode(json.Value<string>("OwnerOrganisationName"));
            }

            // With an author the text is "RevisionRef | short date HH:mm | Author"; without one
            // the last part is dropped. Flat items never set Author here, so they always get the
            // shorter form.
            if (!string.IsNullOrEmpty(Author))
                FormattedRevisionDescription = string.Format("{0} | {1} {2} | {3}", RevisionRef, DateModified.ToString("d"), DateModified.ToString("HH:mm"), Author);
            else
                FormattedRevisionDescription = string.Format("{0} | {1} {2}", RevisionRef, DateModified.ToString("d"), DateModified.ToString("HH:mm"));

            SortOrder = sortOrder;
        }

        public string Author { get; set; }

        public string AssignedTo { get; set; }

        public string Name { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateModified { get; set; }

        public string Description { get; set; }

        public string Extension { get; set; }

        public Guid ID { get; set; }

        public bool HasBeenRead { get; set; }

        public Guid RevisionID { get; set; }

        public string RevisionRef { get; set; }

        public Guid FileID { get; set; }

        public string Status { get; set; }

        public string State { get; set; }

        public bool CurrentProfileHasRead { get; set; }

        public bool IsARecipient { get; set; }

        public Guid ParentID { get; set; }

        public string ParentName { get; set; }

        public DateTime? DateDue { get; set; }

        public string Organisation { get; set; }

        public string DateRevised { get; set; }

        public int SortOrder { get; set; }

        /// <summary>
        /// A State ending in "OVERDUE" counts as overdue; a null State gives false.
        /// </summary>
        public bool IsOverdue { get { return State != null ? State.EndsWith("OVERDUE") : false; } }

        /// <summary>
        /// Any State starting with "CLOSED" counts as closed, and a null State counts as not
        /// closed.
        /// </summary>
        public bool IsClosed { get { return State != null ? State.StartsWith("CLOSED") : false; } }

        public string FormattedRevisionDescription { get; set; }

        public object Tag { get; set; }

        public string Size { get; set; }

        public Guid CurrentContextID { get; set; }

        public abstract EntityType EntityType { get; }

        /// <summary>
        /// Parses the reply and, only on success, walks Items, resolving each ItemType through
        /// EnumHelper with Unknown as the fallback; only Document items become models.
        /// </summary>
        public static SearchOperationResults<IEnumerable<IEntitySummary>> CreateInboxModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new SearchOperationResults<IEnumerable<IEntitySummary>>(statusCode, result);

            if (operationResults.Success)
            {
                var items = json["Items"];
                var list = new List<IEntitySummary>();
                var idx = 0;

                foreach (var item in items)
                {
                    var type = EnumHelper.ParseEnumFromRawValue<EntityType>(item.Value<string>("ItemType"), EntityType.Unknown);
                    if (type == EntityType.Document)
                    {
                        list.Add(new DocumentSummaryModel(item, idx));
                    }

                    // The index advances for every item, kept or not, so SortOrder is the position
                    // in the full reply: items Document, Discussion, Document give sort orders 0
                    // and 2.
                    idx++;
                }

                operationResults.Model = list;
            }

            return operationResults;
        }
    }
}
