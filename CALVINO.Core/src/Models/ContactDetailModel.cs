/*
 * Parses a contact-detail response into an operation status and, on success, a full contact record
 * from "ContactDetailItem" with organisation, email, telephone and job title.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using System.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
	public class ContactDetailModel : IContact
	{
		public ContactDetailModel()
		{
		}

        public ContactDetailModel(JToken json)
        {
            // ID and OrgID go through Guid.Parse, which throws on a missing or non-GUID value; the
            // short keys "OrgID" and "OrgName" fill the Organisation properties.
            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("Name");
            IsRevoked = json.Value<bool>("IsRevoked");
            OrganisationID = Guid.Parse(json.Value<string>("OrgID"));
            OrganisationName = json.Value<string>("OrgName");
            Email = json.Value<string>("Email");
            Telephone = json.Value<string>("Telephone");
            JobTitle = json.Value<string>("JobTitle");
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public bool IsRevoked { get; set; }

        public Guid OrganisationID { get; set; }

        public string OrganisationName { get; set; }

        public string Email { get; set; }

        public string Telephone { get; set; }

        public string JobTitle { get; set; }

        public EntityType EntityType => EntityType.Contact;

        public static OperationResults<ContactDetailModel> CreateContactDetailsModelResults(HttpStatusCode statusCode
                                                                                          , string data)
        {
            var dataObj = JObject.Parse(data);
            // The status is taken from the first "OperationResults" entry, so an empty array hands
            // null to the wrapper.
            JToken opToken = dataObj["OperationResults"].FirstOrDefault();
            var op = new OperationResults<ContactDetailModel>(statusCode, opToken);
            if (op.Success)
            {
                // A success body without "ContactDetailItem" gives a null token, and the
                // constructor then throws NullReferenceException on its first read.
                var token = dataObj["ContactDetailItem"];
                op.Model = new ContactDetailModel(token);
            }
            return op;
        }
    }
}
