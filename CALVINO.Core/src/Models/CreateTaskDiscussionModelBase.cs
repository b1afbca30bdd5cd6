/*
 * Common fields for creating tasks and discussions. The constructor starts Recipients as an empty
 * list, while DateDue and CustomFields stay null until set.
 */
using System;
using System.Collections.Generic;

namespace CALVINO.Core.Models
{
    public abstract class CreateTaskDiscussionModelBase
    {
        public CreateTaskDiscussionModelBase()
        {
            Recipients = new List<CreateLinkedFieldData>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime? DateDue { get; set; }
        public IList<CreateLinkedFieldData> Recipients { get; set; }
        public IEnumerable<CreateCustomFieldData> CustomFields { get; set; }
        public string Content { get; set; }
    }
}
