/*
 * Parses a contact-list response into an operation status and, on success, a list of brief contact
 * records holding ID, name, revoked flag and organisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
	public class ContactSummaryModel : IContact
	{
        public ContactSummaryModel()
        {
        }

        public ContactSummaryModel(JToken json)
        {
            // Guid.Parse on ID and OrgID throws for a missing or non-GUID value, and the keys
            // "OrgID" and "OrgName" feed the Organisation properties.
            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("Name");
            IsRevoked = json.Value<bool>("IsRevoked");
            OrganisationID = Guid.Parse(json.Value<string>("OrgID"));
            OrganisationName = json.Value<string>("OrgName");
        }

        public Guid ID {get;set;}

        public string Name { get; set; }

        public bool IsRevoked { get; set; }

        public Guid OrganisationID { get; set; }

        public string OrganisationName { get; set; }

        public EntityType EntityType => EntityType.Contact;

        public static OperationResults<IEnumerable<ContactSummaryModel>> CreateContactSummaryModelResults(HttpStatusCode statusCode
            , string data)
        {
            var dataObj = JObject.Parse(data);
            JToken opToken = dataObj["OperationResults"].FirstOrDefault();
            var op = new OperationResults<IEnumerable<ContactSummaryModel>>(statusCode, opToken);
            if (op.Success)
            {
                // Each element of "ContactItems" becomes one model in order; an empty array gives
                // an empty list, and one unparsable item throws and ends the whole call.
                var items = dataObj["ContactItems"];
                var models = new List<ContactSummaryModel>();
                foreach (var token in items)
                {
                    models.Add(new ContactSummaryModel(token));
                }
                // On failure Model is not assigned here.
                op.Model = models;
            }
            return op;
        }
    }
}
