/*
 * Holds the profile id read from a server reply. The static factory builds the status result and
 * fills Model from "UserDetailProfile" only when the call succeeded.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    /// <summary>
    /// The server's profile of a user; ProfileID is the profile the app signs in as.
    /// </summary>
    public class UserDetailProfileModel
    {
        public UserDetailProfileModel()
        {
        }

        public UserDetailProfileModel(JToken json)
        {
            // Guid.Parse throws on a missing or malformed ProfileID rather than leaving
            // Guid.Empty.
            ProfileID = Guid.Parse(json.Value<string>("ProfileID"));
        }

        public Guid ProfileID { get; set; }

        public static OperationResults<UserDetailProfileModel> CreateUserDetailProfileModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<UserDetailProfileModel>(statusCode, result);

            if (operationResults.Success)
            {
                // Unlike the list replies, "UserDetailProfile" is one object rather than an array,
                // so it is taken whole.
                var item = json["UserDetailProfile"];
                operationResults.Model = new UserDetailProfileModel(item);
            }

            return operationResults;
        }
    }
}
