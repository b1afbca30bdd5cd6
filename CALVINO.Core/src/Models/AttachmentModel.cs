/*
 * Maps one attachment's JSON object onto settable properties and marks it as an attachment entity;
 * the parameterless constructor leaves all properties at their defaults.
 */
using System;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;

namespace CALVINO.Core.Models
{
	public class AttachmentModel : IAttachment
	{
        public AttachmentModel()
        {
        }

        public AttachmentModel(JToken json)
        {
            // Guid.Parse throws if the ID, HeaderID or HeaderItemID value is missing or not a
            // GUID, so the whole object fails to build.
            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("Name");
            Description = json.Value<string>("Description");
            FileExtension = json.Value<string>("FileExtension");
            FileLastModified = json.Value<DateTime>("FileLastModified");
            FullPath = json.Value<string>("FullPath");
            HeaderID = Guid.Parse(json.Value<string>("HeaderID"));
            HeaderItemID = Guid.Parse(json.Value<string>("HeaderItemID"));
            RevisionReference = json.Value<string>("RevisionReference");
            Type = json.Value<int>("Type");

            // The text after the last dot of Name replaces the stored FileExtension: "plan.v2.pdf"
            // gives "pdf", "notes." gives an empty string, and a dotless name keeps the JSON
            // value.
            if (!string.IsNullOrEmpty(Name) && Name.Contains("."))
            {
                FileExtension = Name.Substring(Name.LastIndexOf('.')+1);
            }
        }

        public Guid ID { get; set; }
		public string Description { get; set; }

        public string FileExtension { get; set; }

        public DateTime FileLastModified { get; set; }

        public string FullPath { get; set; }

        public Guid HeaderID { get; set; }

        public Guid HeaderItemID { get; set; }

        public string Name { get; set; }

        public string RevisionReference { get; set; }

        public int Type { get; set; }

        public EntityType EntityType => EntityType.Attachment;

    }
}
