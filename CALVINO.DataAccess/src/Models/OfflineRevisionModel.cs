/*
 * Row for a saved revision, keyed by a Guid the caller must set and owned by a UserProfileModel
 * row. OfflineFiles is filled from OfflineFileModel rows whose OfflineRevisionID matches this ID.
 * Only reads cascade, so the file rows must be written and deleted separately. SerializedDocument
 * holds JSON text, and the static helpers convert Core models to and from that text.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using CALVINO.Core.Models;
using Newtonsoft.Json;

namespace CALVINO.DataAccess.Models
{
    public class OfflineRevisionModel
    {
        [PrimaryKey]
        public Guid ID { get; set; }
        public string Name { get; set; }
    
        public DateTime DateSaved { get; set; }
        /// <summary>
        /// DocumentID and RevisionID are plain columns with no foreign key, unlike UserProfileID.
        /// </summary>
        public Guid DocumentID { get; set; }
        public Guid RevisionID { get; set; }
        public string RevisionRef { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead)]
        public List<OfflineFileModel> OfflineFiles { get; set; }

        /// <summary>
        ///     Stores the linked parent UserProfileModel primary key (ID)
        /// </summary>
        [ForeignKey(typeof(UserProfileModel))]
        public int UserProfileID { get; set; }

        /// <summary>
        /// The row does not record which helper produced this text, so a reader must know the model
        /// type to pick the matching Deserialize method.
        /// </summary>
        public string SerializedDocument { get; set; }

        /// <summary>
        /// Each pair below round-trips one model through JSON with default Newtonsoft settings; a
        /// Deserialize method must be given a string from the matching Serialize method.
        /// </summary>
        public static string SerializeDocument(DocumentDetailsModel model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static DocumentDetailsModel DeserializeDocument(string value)
        {
            return JsonConvert.DeserializeObject<DocumentDetailsModel>(value);
        }

        public static string SerializeRevision(RevisionDetailsModel model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static RevisionDetailsModel DeserializeRevision(string value)
        {
            return JsonConvert.DeserializeObject<RevisionDetailsModel>(value);
        }

        public static string SerializeRevisionSummary(RevisionSummaryModel model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static RevisionSummaryModel DeserializeRevisionSummary(string value)
        {
            return JsonConvert.DeserializeObject<RevisionSummaryModel>(value);
        }

        public static string SerializeContainer(ContainerModel model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static ContainerModel DeserializeContainer(string value)
        {
            return JsonConvert.DeserializeObject<ContainerModel>(value);
        }
    }
}
