/*
 * Turns service JSON replies into custom field objects. The static factories parse the raw reply
 * text and wrap its first OperationResults entry in a result object. They then build one
 * CustomFieldModel per field token through the JToken constructor. CreateCustomFieldModelResults
 * returns a flat list and fills it only on success, while CreateGroupedCustomFieldModelResults
 * returns one list per response group and fills it in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class CustomFieldModel
    {
        public CustomFieldModel()
        {

        }
        /// <summary>
        /// Reads each property straight from the token's keys. Guid.Parse on ID and GroupID throws
        /// when either value is absent or not a GUID, so a field token without them cannot be
        /// built.
        /// </summary>
        public CustomFieldModel(JToken json)
        {
            Name = json.Value<string>("Name");
            Value = json.Value<string>("Value");
            ID = Guid.Parse(json.Value<string>("ID"));
            DataType = json.Value<string>("DataType");
            DefaultValue = json.Value<string>("DefaultValue");
            Description = json.Value<string>("Description");
            GroupID = Guid.Parse(json.Value<string>("GroupID"));
            GroupName = json.Value<string>("GroupName");
            InputMethod = json.Value<string>("InputMethod");
            IsSelected = json.Value<bool>("IsSelected");
            IsTotal = json.Value<bool>("IsTotal");
            Mandatory = json.Value<bool>("Mandatory");
            MaxCharacters = json.Value<int>("MaxCharacters");
            MinCharacters = json.Value<int>("MinCharacters");
            OrderNo = json.Value<int>("OrderNo");
            // Selections are taken from the whole field token rather than from a single key, so
            // JsonHelper.GetSelections decides which part of it holds the choices.
            Selections = JsonHelper.GetSelections(json);
        }
        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public string DataType { get; set; }

        public string DefaultValue { get; set; }

        public string Description { get; set; }

        public Guid GroupID { get; set; }

        public string GroupName { get; set; }

        public string InputMethod { get; set; }

        public bool IsSelected { get; set; }

        public bool IsTotal { get; set; }

        public bool Mandatory { get; set; }

        public int MaxCharacters { get; set; }

        public int MinCharacters { get; set; }

        public int OrderNo { get; set; }

        public Dictionary<Guid, string> Selections { get; set; }

        /// <summary>
        /// Parses the reply and builds the result from the first OperationResults entry. Only when
        /// that entry reports success does it turn every CustomFieldsInContext element into a
        /// model; on failure, Model is left as the constructor set it. JObject.Parse throws on text
        /// that is not a JSON object.
        /// </summary>
        public static OperationResults<IEnumerable<CustomFieldModel>> CreateCustomFieldModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<IEnumerable<CustomFieldModel>>(statusCode, result);

            if (operationResults.Success)
            {
                var items = json["CustomFieldsInContext"];
                var list = new List<CustomFieldModel>();

                foreach (var item in items)
                {
                    list.Add(new CustomFieldModel(item));
                }

                operationResults.Model = list;
            }

            return operationResults;
        }

        public static SearchOperationResults<IEnumerable<IEnumerable<CustomFieldModel>>> CreateGroupedCustomFieldModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new SearchOperationResults<IEnumerable<IEnumerable<CustomFieldModel>>>(statusCode, result);

            // Each element of QueryListResponseInfo becomes one inner list even when no fields are
            // found, so a reply with two groups gives two inner lists, either of which may be
            // empty.
            var items = json["QueryListResponseInfo"];
            var list = new List<IEnumerable<CustomFieldModel>>();

            foreach (var item in items)
            {
                var groupFields = new List<CustomFieldModel>();
                if (items.HasValues)
                {
                    // Values() yields the child values of the group token. Each of them is read
                    // for a Fields array, and every entry of that array becomes one model in this
                    // group's list.
                    var values = item.Values();
                    if (values.Any())
                    {
                        foreach (var valueResult in values)
                        {
                            var fieldValues = valueResult["Fields"];
                            if (fieldValues.Any())
                            {
                                foreach (var fieldValue in fieldValues)
                                {
                                    groupFields.Add(new CustomFieldModel(fieldValue));
                                }
                            }
                        }
                    }
                }
                list.Add(groupFields);
            }

            // The model is filled even when the reply's OperationResults report a failure.
            operationResults.Model = list;

            return operationResults;
        }
    }
}
