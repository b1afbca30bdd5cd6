/*
 * Value carriers for creation requests: a linked item given by ID and name, and a custom field
 * whose value is turned into a string at construction.
 */
using System;

namespace CALVINO.Core.Models
{
    public class CreateLinkedFieldData
    {
        public Guid ID { get; protected set; }
        public string Name { get; protected set; }

        public CreateLinkedFieldData(Guid id, string name)
        {
            ID = id;
            Name = name;
        }
    }

    public class CreateCustomFieldData
    {
        public Guid ID { get; protected set; }
        public Guid GroupID { get; protected set; }
        public string Value { get; set; }

        public CreateCustomFieldData(Guid id, Guid groupID, object value)
        {
            ID = id;
            GroupID = groupID;

            if (value != null)
            {
                // Booleans become lowercase "true" or "false", and DateTime values become
                // two-digit day and month plus the year, with no time, under the invariant
                // culture. Anything else uses ToString, and a null value leaves Value null.
                if (value is bool)
                    Value = (bool)value ? "true" : "false";
                else if (value is DateTime)
                    Value = ((DateTime)value).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                else
                    Value = value.ToString();
            }
        }
    }
}
