/*
 * Lets enum members carry a raw string alias through an attribute. It parses strings back to enum
 * values by matching that alias first and falling back to ordinary name parsing.
 */
using System;
using System.Linq;
using System.Reflection;

namespace CALVINO.Core
{
    public class EnumRawValueAttribute : Attribute
    {
        public EnumRawValueAttribute(string rawValue)
        {
            this.RawValue = rawValue;
        }
        internal string RawValue { get; set; }
    }

    internal static class EnumHelper
    {
        internal static TEnum ParseEnumFromRawValue<TEnum>(string value, TEnum defaultValue) 
            where TEnum: struct
        {
            var enumStringValue = value;

            var fields = typeof(TEnum).GetRuntimeFields();
            foreach (var field in fields)
            {
                // The attribute match is exact and case-sensitive, and the first matching field
                // wins.
                if (field.GetCustomAttributes(typeof(EnumRawValueAttribute), false).Count() > 0)
                {
                    var attributeValue = ((EnumRawValueAttribute)field.GetCustomAttributes(typeof(EnumRawValueAttribute), false).First()).RawValue;
                    if (attributeValue == value)
                    {
                        enumStringValue = field.Name;
                        break;
                    }
                }
            }

            TEnum parsedEnum;
            // For example, a member Active tagged "A" makes input "A" parse as Active. Input that
            // matches neither an alias nor a name returns defaultValue.
            return Enum.TryParse<TEnum>(enumStringValue, out parsedEnum) ? parsedEnum : defaultValue;
        }
    }
}
