/*
 * Turns a JSON service response into a list of organisation summaries.
 * CreateOrganisationSummaryModelResults parses the body and builds the result from the HTTP status
 * and the first OperationResults entry. Only when that result reports success does it read each
 * OrganisationItems element, through the JToken constructor, which maps ID, OrgName and Industry.
 */
namespace CALVINO.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using Newtonsoft.Json.Linq;

    using CALVINO.Core.Interfaces;
    using CALVINO.Core.Services;

    public class OrganisationSummaryModel : IOrganisation
    {
        public OrganisationSummaryModel()
        { }

        public OrganisationSummaryModel(JToken json)
        {
            // Guid.Parse throws if ID is absent or is not a GUID, so every item must carry a valid
            // ID. A missing OrgName or Industry just leaves that property null.
            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("OrgName");
            Industry = json.Value<string>("Industry");
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Industry { get; set; }

        public EntityType EntityType { get { return EntityType.Organisation; } }

        public static OperationResults<IEnumerable<OrganisationSummaryModel>> CreateOrganisationSummaryModelResults(HttpStatusCode statusCode, string data)
        {
            var jObject = JObject.Parse(data);
            var jResult = jObject["OperationResults"].FirstOrDefault();
            var results = new OperationResults<IEnumerable<OrganisationSummaryModel>>(statusCode, jResult);
            if (results.Success)
            {
                var jItems = jObject["OrganisationItems"];
                var items = new List<OrganisationSummaryModel>();
                foreach (var item in jItems)
                {
                    items.Add(new OrganisationSummaryModel(item));
                }
                results.Model = items;
            }
            return results;
        }
    }
}
