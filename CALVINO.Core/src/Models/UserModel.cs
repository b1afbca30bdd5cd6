using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    /// <summary>
    /// A user as the replies name one: { "ID": guid, "Name": string }.
    /// </summary>
    public class UserModel
    {
        public UserModel()
        {
        }

        /// <summary>
        /// A missing user key hands over null, which leaves an empty user rather than throwing.
        /// </summary>
        public UserModel(JToken json)
        {
            if (json == null)
                return;

            ID = Guid.Parse(json.Value<string>("ID"));
            Name = json.Value<string>("Name");
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public static OperationResults<IEnumerable<UserModel>> CreateUserModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<IEnumerable<UserModel>>(statusCode, result);

            if (operationResults.Success)
            {
                var items = json["UserItems"];
                operationResults.Model = items.Select(x => new UserModel(x)).ToList();
            }

            return operationResults;
        }
    }
}
