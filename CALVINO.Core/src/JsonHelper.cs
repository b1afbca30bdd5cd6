/*
 * Provides Newtonsoft.Json reading helpers. They look up a value with a default, find a named
 * entry in a "Fields" array, stream to the first property with a given name and deserialize its
 * value, and split a marker-delimited "Selections" string into a Guid-to-text map using markers
 * read from the same object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CALVINO.Core
{
    internal static class JsonHelper
    {
        internal static T Value<T>(this JToken json, string key, T defaultValue)
        {
            // The default is used only when the key is missing.
            if (json[key] != null)
                return json.Value<T>(key);

            return defaultValue;
        }

        internal static T GetFieldValue<T>(JToken json, string fieldName)
        {
            var fields = json["Fields"];

            // The first entry whose Name equals fieldName is used. With no match the result is
            // default(T).
            var field = fields.Where(x => x.Value<string>("Name") == fieldName).FirstOrDefault();
            if (field != null)
                return field.Value<T>("Value");

            return default(T);
        }

        internal static T GetFirstInstance<T>(string propertyName, string json)
        {
            using (var sr = new StringReader(json))
            using (var reader = new JsonTextReader(sr))
            {
                while (reader.Read())
                {
                    // Tokens are read depth-first, so a matching property at any nesting level
                    // counts. After the name is read, the reader sits on the value, which the
                    // serializer consumes whole.
                    if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == propertyName)
                    {
                        reader.Read();

                        var serializer = new JsonSerializer();
                        return serializer.Deserialize<T>(reader);
                    }
                }

                return default(T);
            }
        }

        internal static Dictionary<Guid, string> GetSelections(this JToken json)
        {
            var retVal = new Dictionary<Guid, string>();

            var selection = json.Value<string>("Selections");
            if (!string.IsNullOrWhiteSpace(selection))
            {
                var selectionStringGuidSeparator = json.Value<string>("SelectionStringGuidSeparator");
                var selectionStartMarker = json.Value<string>("SelectionStartMarker");
                var selectionEndMarker = json.Value<string>("SelectionEndMarker");

                // With start "[", separator "|" and end "]", the input "[Red|G1][Blue|G2]" gives
                // entries "[Red|G1" and "[Blue|G2", so Red maps to G1 and Blue to G2.
                var idx = selection.IndexOf(selectionEndMarker);
                if (idx > 0)
                {
                    // The loop stops when no end marker remains or the rest begins with one. Text
                    // after the last end marker is ignored.
                    while (idx > 0)
                    {
                        var entry = selection.Substring(0, idx);
                        selection = selection.Substring(idx + selectionEndMarker.Length);

                        var text = entry.Substring(0, entry.IndexOf(selectionStringGuidSeparator));
                        text = text.Substring(selectionStartMarker.Length);

                        var guidString = entry.Substring(entry.IndexOf(selectionStringGuidSeparator) + selectionStringGuidSeparator.Length);

                        // Assignment lets a repeated Guid keep the later text. A malformed Guid
                        // makes Guid.Parse throw.
                        retVal[Guid.Parse(guidString)] = text;

                        idx = selection.IndexOf(selectionEndMarker);
                    }
                }
            }

            return retVal;
        }
    }

}
