/*
 * Holds an organisation record read from one JSON token and exposed through IOrganisation with a
 * fixed Organisation entity type. The factory parses the reply and builds the result from the
 * first OperationResults entry. Only on success does it build the model.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class OrganisationDetailModel : IOrganisation
    {
        public OrganisationDetailModel()
        {
        }

        /// <summary>
        /// Some keys differ from the property names: Name comes from OrgName and Url from URL. ID
        /// goes through Guid.Parse and throws when it is absent or not a GUID.
        /// </summary>
        public OrganisationDetailModel(JToken json)
        {
            ID = System.Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("OrgName");
            Industry = json.Value<string>("Industry");
            Address = json.Value<string>("Address");
            Fax = json.Value<string>("Fax");
            Telephone = json.Value<string>("Telephone");
            Url = json.Value<string>("URL");
        }

        public System.Guid ID { get; set; }

        public string Name { get; set; }

        public string Industry { get; set; }

        public string Address { get; set; }

        public string Fax { get; set; }

        public string Telephone { get; set; }

        public string Url { get; set; }

        public EntityType EntityType { get { return EntityType.Organisation; } }

        //Static methods
        public static OperationResults<OrganisationDetailModel> CreateOrganisationDetailsModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<OrganisationDetailModel>(statusCode, result);

            if (operationResults.Success)
            {
                // OrganisationItem is used as the object itself, not as an array whose first
                // element is taken, as the other factories here do.
                var items = json["OrganisationItem"];
                operationResults.Model = new OrganisationDetailModel(items);
            }

            return operationResults;
        }
    }
}
