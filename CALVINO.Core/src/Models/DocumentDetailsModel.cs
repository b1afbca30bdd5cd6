/*
 * Holds a full document record parsed from a service reply, with nested user, revision and status
 * objects built from sub-tokens. The static factory parses the reply and, only on success, builds
 * the model from the first DocumentInfos element. ToSummary flattens the record into a
 * DocumentSummaryModel for list display. It takes dates, reference, status and file data from the
 * current revision and keeps the details object in Tag.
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
    public class DocumentDetailsModel : IEntityDetails, IDocument
    {
        public DocumentDetailsModel()
        {
        }

        /// <summary>
        /// Nested objects are built from their own sub-tokens. The three Guid.Parse calls throw
        /// when ID, CurrentRevisionID or ParentID is absent or not a GUID.
        /// </summary>
        public DocumentDetailsModel(JToken json)
        {
            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("Name");

            CreatedBy = new UserModel(json["CreatedBy"]);
            CurrentRevision = new RevisionDetailsModel(json["CurrentRevision"]);
            CurrentRevisionID = Guid.Parse(json.Value<string>("CurrentRevisionID"));
            Description = json.Value<string>("Description");
            FullPath = json.Value<string>("FullPath");
            ModifiedBy = new UserModel(json["ModifiedBy"]);
            Notes = json.Value<string>("Notes");
            Number = json.Value<string>("Number");
            Owner = new UserModel(json["Owner"]);
            ParentID = Guid.Parse(json.Value<string>("ParentID"));
            Status = new StatusModel(json["Status"]);
            Revisions = json["Revisions"].Select(x => new RevisionSummaryModel(x)).ToList();
        }

        public Guid ID { get; set; }

        public UserModel CreatedBy { get; set; }

        public RevisionDetailsModel CurrentRevision { get; set; }

        public Guid CurrentRevisionID { get; set; }

        public string Description { get; set; }

        public string FullPath { get; set; }

        public UserModel ModifiedBy { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public string Number { get; set; }

        public UserModel Owner { get; set; }

        public Guid ParentID { get; set; }

        public IEnumerable<RevisionSummaryModel> Revisions { get; set; }

        public StatusModel Status { get; set; }

        /// <summary>
        /// Returns the second-to-last segment of FullPath split on '/', which is the folder holding
        /// the last segment: "A/B/c" gives "B". A path without '/' gives the whole path, and "A/B/"
        /// gives "B" because the trailing '/' leaves an empty last segment. A null or empty
        /// FullPath gives an empty string.
        /// </summary>
        public string Location
        {
            get
            {
                string sLocation = string.Empty;
                if (!string.IsNullOrEmpty(FullPath))
                {
                    string[] fileSplit = FullPath.Split('/');
                    if (fileSplit.Length > 1)
                        sLocation = fileSplit[fileSplit.Length - 2];
                    else
                        sLocation = fileSplit[0];
                }
                return sLocation;
            }
        }

        public EntityType EntityType { get { return EntityType.Document; } }
      
        public static OperationResults<DocumentDetailsModel> CreateDocumentDetailsModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<DocumentDetailsModel>(statusCode, result);

            if (operationResults.Success)
            {
                var items = json["DocumentInfos"].FirstOrDefault();
                operationResults.Model = new DocumentDetailsModel(items);
            }

            return operationResults;
        }

        /// <summary>
        /// Starts from neutral defaults (size "0", empty extension and parent name, sort order 0,
        /// unread). These keep the summary usable when the revision or its file is missing, and are
        /// overwritten from CreatedBy, CurrentRevision and its PrimaryFile when those are present.
        /// </summary>
        public DocumentSummaryModel ToSummary()
        {
            var model = new DocumentSummaryModel
            {
                ID = ID,
                Description = Description,
                Name = Name,
                ParentID = ParentID,
                ParentName = string.Empty,
                SortOrder = 0,
                HasBeenRead = false,
                Size = "0",
                Extension = string.Empty
            };

            if (CreatedBy != null)
                model.Author = CreatedBy.Name;

            if (CurrentRevision != null)
            {
                model.DateCreated = CurrentRevision.DateCreated;
                model.DateModified = CurrentRevision.DateModified;
                model.RevisionID = CurrentRevisionID;
                model.RevisionRef = CurrentRevision.Reference;
                model.Status = CurrentRevision.Status.Name;
                // DateRevised and the date in the description use the "d" pattern, the current
                // culture's short date, so their text differs between cultures.
                model.DateRevised = CurrentRevision.DateModified.ToString("d");

                if (CurrentRevision.PrimaryFile != null)
                {
                    model.Size = CurrentRevision.PrimaryFile.SizeInBytes.ToString();
                    model.Extension = CurrentRevision.PrimaryFile.Extension;
                    model.FileID = CurrentRevision.PrimaryFileID;
                }
            }

            // Builds the same "RevisionRef | date time | author" text as the EntitySummaryBase
            // constructor, dropping the author part when no author was set. With no current
            // revision, the reference is empty and the date is DateTime's default.
            if (!string.IsNullOrEmpty(model.Author))
                model.FormattedRevisionDescription = string.Format("{0} | {1} {2} | {3}", model.RevisionRef, model.DateModified.ToString("d"), model.DateModified.ToString("HH:mm"), model.Author);
            else
                model.FormattedRevisionDescription = string.Format("{0} | {1} {2}", model.RevisionRef, model.DateModified.ToString("d"), model.DateModified.ToString("HH:mm"));
            
            // Tag keeps the full details object, so code holding only the summary can get back to
            // it.
            model.Tag = this;

            return model;
        }
    }
}
