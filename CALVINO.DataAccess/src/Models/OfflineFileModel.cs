/*
 * Row for one stored file, keyed by a Guid the caller must set and linked to its
 * OfflineRevisionModel through OfflineRevisionID.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace CALVINO.DataAccess.Models
{
    public class OfflineFileModel
    {
        [PrimaryKey]
        public Guid ID { get; set; }

        /// <summary>
        /// This key lets the cascade read on OfflineRevisionModel.OfflineFiles find this row.
        /// </summary>
        [ForeignKey(typeof(OfflineRevisionModel))]
        public Guid OfflineRevisionID { get; set; }

        public Guid FileID { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string FileType { get; set; }

        public long FileSize { get; set; }
    }
}
