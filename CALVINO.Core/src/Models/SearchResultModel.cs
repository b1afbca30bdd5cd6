/*
 * Builds search-result summaries from a JSON response whose rows carry arrays of name/value field
 * objects. CreateSearchResultModelResults parses the response and wraps its first OperationResults
 * entry with the HTTP status. Only on success does it walk QueryListResponseInfo.Rows, handing
 * each row's Fields array to the JToken constructor. That constructor finds each known field by
 * its Name and copies the Value of those present into the inherited properties. It then composes a
 * one-line revision description from the entity type, revision reference, modification time and
 * author.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVINO.Core.Models;
using CALVINO.Core.Services;
using CALVINO.Core.Interfaces;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CALVINO.Core.Models
{
    /// <summary>
    /// Reports the entity type read from the ItemType field; there is no setter, so it is fixed
    /// once the model is constructed.
    /// </summary>
    public class SearchResultModel : EntitySummaryBase
    {
        public override EntityType EntityType
        {
            get
            {
                return _entityType;
            }
        }
        /// <summary>
        /// Left at the enum's default value when no ItemType field is present.
        /// </summary>
        private EntityType _entityType;

        public SearchResultModel()
        {
        }

        /// <summary>
        /// Expects fields to be an array of objects, each with a Name and a Value. For each name
        /// the first matching object wins, so later duplicates are ignored, and names not listed
        /// here are dropped. A field that is absent leaves its property untouched.
        /// </summary>
        public SearchResultModel(JToken fields)
        {

            // Each lookup scans the whole array, so the array is walked once per known name;
            // ParentId and ActionTo are the wire names that feed ParentID and AssignedTo.
            var nameToken = fields.Where(x => x.Value<string>("Name") == "Name").FirstOrDefault();
            var authorToken = fields.Where(x => x.Value<string>("Name") == "Author").FirstOrDefault();
            var dateCreatedToken = fields.Where(x => x.Value<string>("Name") == "DateCreated").FirstOrDefault();
            var dateModifiedToken = fields.Where(x => x.Value<string>("Name") == "DateModified").FirstOrDefault();
            var idToken = fields.Where(x => x.Value<string>("Name") == "ID").FirstOrDefault();
            var revisionIDToken = fields.Where(x => x.Value<string>("Name") == "RevisionID").FirstOrDefault();
            var revisionRefToken = fields.Where(x => x.Value<string>("Name") == "RevisionRef").FirstOrDefault();
            var parentIDToken = fields.Where(x => x.Value<string>("Name") == "ParentId").FirstOrDefault();
            var parentNameToken = fields.Where(x => x.Value<string>("Name") == "ParentName").FirstOrDefault();
            var itemTypeToken = fields.Where(x => x.Value<string>("Name") == "ItemType").FirstOrDefault();
            var descriptionToken = fields.Where(x => x.Value<string>("Name") == "Description").FirstOrDefault();
            var extensionToken = fields.Where(x => x.Value<string>("Name") == "Extension").FirstOrDefault();
            var fileIDToken = fields.Where(x => x.Value<string>("Name") == "FileID").FirstOrDefault();
            var dueDateToken = fields.Where(x => x.Value<string>("Name") == "DueDate").FirstOrDefault();
            var statustoken = fields.Where(x => x.Value<string>("Name") == "Status").FirstOrDefault();
            var hasBeenReadToken = fields.Where(x => x.Value<string>("Name") == "HasBeenRead").FirstOrDefault();
            var assignedToToken = fields.Where(x => x.Value<string>("Name") == "ActionTo").FirstOrDefault();
            var stateToken = fields.Where(x => x.Value<string>("Name") == "State").FirstOrDefault();
            var currentProfileHasReadToken = fields.Where(x => x.Value<string>("Name") == "CurrentProfileHasRead").FirstOrDefault();
            var isARecipientToken = fields.Where(x => x.Value<string>("Name") == "IsARecipient").FirstOrDefault();

            if (itemTypeToken != null)
            {
                // A raw ItemType value that is not recognised falls back to EntityType.Unknown,
                // the second argument.
                _entityType = EnumHelper.ParseEnumFromRawValue<EntityType>(itemTypeToken.Value<string>("Value"), EntityType.Unknown);
            }
            if (stateToken != null)
                this.State = stateToken.Value<string>("Value");
            if (currentProfileHasReadToken != null)
                this.CurrentProfileHasRead = currentProfileHasReadToken.Value<bool>("Value");
            if (isARecipientToken != null)
                this.IsARecipient = isARecipientToken.Value<bool>("Value");

            if (nameToken != null)
                Name = nameToken.Value<string>("Value");

            if (authorToken != null)
                Author = authorToken.Value<string>("Value");

            if (dateCreatedToken != null)
                DateCreated = dateCreatedToken.Value<DateTime>("Value");

            if (dateModifiedToken != null)
                DateModified = dateModifiedToken.Value<DateTime>("Value");

            // Guid.Parse throws on a null or badly formed Value, so one bad ID field stops this
            // model, and with it the whole result list, from being built.
            if (idToken != null)
                ID = Guid.Parse(idToken.Value<string>("Value"));

            if (revisionIDToken != null)
                RevisionID = Guid.Parse(revisionIDToken.Value<string>("Value"));

            if (revisionRefToken != null)
                RevisionRef = revisionRefToken.Value<string>("Value");

            if (parentIDToken != null)
                ParentID = Guid.Parse(parentIDToken.Value<string>("Value"));

            if (parentNameToken != null)
                ParentName = parentNameToken.Value<string>("Value");

            if (descriptionToken != null)
                Description = descriptionToken.Value<string>("Value");

            // An Extension field whose Value is null leaves Extension null.
            if (extensionToken != null)
                Extension = extensionToken.Value<string>("Value")?.Trim();

            if (fileIDToken != null)
                FileID = Guid.Parse(fileIDToken.Value<string>("Value"));

            if (statustoken != null)
                Status = statustoken.Value<string>("Value");

            if (hasBeenReadToken != null)
                HasBeenRead = hasBeenReadToken.Value<bool>("Value");

            if (assignedToToken != null)
                AssignedTo = assignedToToken.Value<string>("Value");

            if (dueDateToken != null)
                DateDue = dueDateToken.Value<DateTime>("Value");


            // This runs after all fields are copied because it reads DateModified, Author and
            // RevisionRef; an empty RevisionRef is treated the same as a missing one.
            if (String.IsNullOrEmpty(RevisionRef))
            {
                if (!String.IsNullOrEmpty(Author))
                    FormattedRevisionDescription = String.Format("{0} {1} | {2}", DateModified.ToString("d"), DateModified.ToString("HH:mm"), Author);
                else
                    FormattedRevisionDescription = String.Format("{0} {1}", DateModified.ToString("d"), DateModified.ToString("HH:mm"));
            }
            else
            {
                if (!String.IsNullOrEmpty(Author))
                    FormattedRevisionDescription = String.Format("{0} | {1} {2} | {3}", RevisionRef, DateModified.ToString("d"), DateModified.ToString("HH:mm"), Author);
                else
                    FormattedRevisionDescription = String.Format("{0} | {1} {2}", RevisionRef, DateModified.ToString("d"), DateModified.ToString("HH:mm"));
            }
            // Example: with RevisionRef "R2", a modification at 14:05 and author "jb", the result
            // is "<EntityType> | R2 | <short date> 14:05 | jb". The date uses the current
            // culture's short pattern, and the time is 24-hour.
            FormattedRevisionDescription = String.Format("{0} | ", EntityType) + FormattedRevisionDescription;
        }

        /// <summary>
        /// Throws if data is not JSON or lacks OperationResults, because the first entry of that
        /// array is read without a guard.
        /// </summary>
        public static OperationResults<IEnumerable<IEntitySummary>> CreateSearchResultModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var metaData = json["OperationResults"].FirstOrDefault();

            var results = new OperationResults<IEnumerable<IEntitySummary>>(statusCode, metaData);


            // On failure Model is not assigned here. On success it becomes a list, which is empty
            // when QueryListResponseInfo or Rows is missing.
            if (results.Success)
            {
                List<SearchResultModel> models = new List<SearchResultModel>();
                if (json["QueryListResponseInfo"] != null)
                {
                    var searchJSON = json["QueryListResponseInfo"];
                    if (searchJSON["Rows"] != null)
                    {
                        var rows = searchJSON["Rows"];
                        foreach (var row in rows)
                        {
                            // Each row's Fields array goes straight to the constructor.
                            var fields = row["Fields"];
                            models.Add(new SearchResultModel(fields));

                        }
                    }
                }
                results.Model = models;
            }
            return results;
        }
    }
}
