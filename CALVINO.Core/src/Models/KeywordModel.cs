/*
 * Parses keyword entries from a service reply. The factory parses the text and builds the result
 * from the first OperationResults entry. Only on success does it turn each KeywordItems element
 * into a model carrying its selected flag and context ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class KeywordModel
    {
        public KeywordModel()
        {

        }

        public KeywordModel(JToken json)
        {
            Name = json.Value<string>("Name");
            Selected = json.Value<bool>("Selected");

            // Both ID and ContextID go through Guid.Parse, so a keyword token that lacks either
            // one, or holds a non-GUID value, makes the constructor throw.
            ID = Guid.Parse(json.Value<string>("ID"));
            ContextID = Guid.Parse(json.Value<string>("ContextID"));
        }

        public Guid ID { get; set; }
        public Guid ContextID { get; set; }
        public string Name { get; set; }
        public bool Selected { get; set; }

        public static OperationResults<IEnumerable<KeywordModel>> CreateKeywordModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<IEnumerable<KeywordModel>>(statusCode, result);

            if (operationResults.Success)
            {
                var items = json["KeywordItems"];
                var list = new List<KeywordModel>();

                foreach (var item in items)
                {
                    list.Add(new KeywordModel(item));
                }

                operationResults.Model = list;
            }

            return operationResults;
        }
    }
}
