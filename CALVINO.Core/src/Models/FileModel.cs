/*
 * Holds a file record read from one JSON token, with its size kept in bytes as a long and its file
 * type as a raw integer.
 */
using System;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class FileModel : IFile
    {
        public FileModel()
        {

        }

        /// <summary>
        /// ID and ParentID pass through Guid.Parse, which throws when either is absent or not a
        /// GUID. PrimaryFile here is a boolean flag, not a nested file object.
        /// </summary>
        public FileModel(JToken json)
        {
            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("Name");
            DateCreated = json.Value<DateTime>("DateCreated");
            Extension = json.Value<string>("Extension");
            FileType = json.Value<int>("FileType");
            FileTypeInfoDescription = json.Value<string>("FileTypeInfoDescription");
            Name = json.Value<string>("Name");
            ParentID = Guid.Parse(json.Value<string>("ParentID"));
            PrimaryFile = json.Value<bool>("PrimaryFile");
            SizeInBytes = json.Value<long>("SizeInBytes");
        }

        public Guid ID { get; set; }

        public DateTime DateCreated { get; set; }

        public string Extension { get; set; }

        public int FileType { get; set; }

        public string FileTypeInfoDescription { get; set; }

        public string Name { get; set; }

        public Guid ParentID { get; set; }

        public bool PrimaryFile { get; set; }

        public long SizeInBytes { get; set; }

        public EntityType EntityType { get { return EntityType.File; } }
    }
}
