/*
 * Input for creating a document: descriptive fields, a linked author and status, recipients, and
 * custom field values.
 */
using System.Collections.Generic;

namespace CALVINO.Core.Models
{
    public class CreateDocumentModel
    {
        public CreateDocumentModel()
        {
            // Recipients starts as an empty list so callers can add to it directly. CustomFields
            // has no default and stays null until assigned.
            Recipients = new List<CreateLinkedFieldData>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public CreateLinkedFieldData Author { get; set; }
        public string FileName { get; set; }
        public bool Private { get; set; }
        public bool EmailRecipients { get; set; }
        public CreateLinkedFieldData Status { get; set; }
        public string Notes { get; set; }
        public IList<CreateLinkedFieldData> Recipients { get; set; }
        public IEnumerable<CreateCustomFieldData> CustomFields { get; set; }
    }
}
