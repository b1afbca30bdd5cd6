/*
 * Turns a response body into an AuthService holding the service URL and client ID, wrapped with
 * its operation status.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class AuthService
    {
        public string AuthServiceUrl { get; set; }

        public string ClientId { get; set; }

        public AuthService(JToken json)
        {
            AuthServiceUrl = json.Value<string>("AuthServiceUrl");
            ClientId = json.Value<string>("ClientId");
        }

        public static OperationResults<AuthService> CreateAuthService(HttpStatusCode statusCode
                                                                    , string data)
        {
            var dataObj = JObject.Parse(data);
            // The whole "OperationResults" token is passed to the status wrapper; on success both
            // fields come from the top level of the same body, which is parsed a second time.
            JToken opToken = dataObj["OperationResults"];
            var op = new OperationResults<AuthService>(statusCode, opToken);
            if (op.Success)
            {
                var json = JObject.Parse(data);
                op.Model = new AuthService(json);
            }
            return op;
        }

    }
}
