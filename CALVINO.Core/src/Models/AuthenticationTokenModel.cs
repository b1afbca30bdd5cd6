/*
 * Turns a sign-in response body into an operation status and a token model; the status decides
 * whether the model is built.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
	/// <summary>
	/// Plain holder for sign-in tokens; no field is checked here, so any may be null or
	/// default.
	/// </summary>
	public class AuthenticationTokenModel
	{
		public string ID { get; set; }
		public string Token { get; set; }
        /// <summary>
        /// BearerToken and IdentityToken are never read by the JSON constructor, so parsing leaves
        /// them null.
        /// </summary>
        public string BearerToken { get; set; }
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
        public Guid ProfileId { get; set; }
        public Guid SessionTokenId { get; set; }
        public DateTime AccessTokenExpiration { get; set; }
        public string IdentityToken { get; set; }

        public AuthenticationTokenModel()
        {
        }

        public AuthenticationTokenModel(JToken json)
        {
            ID = json.Value<string>("ID");
            Token = json.Value<string>("Token");
            AccessToken = json.Value<string>("AccessToken");
            RefreshToken = json.Value<string>("RefreshToken");
            // Guid.Parse throws if ProfileId or SessionTokenId is missing or malformed, so a
            // success response without them fails here.
            ProfileId = Guid.Parse(json.Value<string>("ProfileId"));
            SessionTokenId = Guid.Parse(json.Value<string>("SessionTokenId"));
            AccessTokenExpiration = json.Value<DateTime>("AccessTokenExpiration");
        }

        /// <summary>
        /// The token fields are read from "SecureToken" only when the status entry reports
        /// success.
        /// </summary>
        public static OperationResults<AuthenticationTokenModel> CreateAuthenticationTokenModelResults(HttpStatusCode statusCode, string data)
        {
            // JObject.Parse throws on a body that is not a JSON object, before any status is
            // built.
            var json = JObject.Parse(data);
            // Only the first status entry counts; an empty array passes null on, and a body with
            // no "OperationResults" key makes FirstOrDefault throw ArgumentNullException.
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<AuthenticationTokenModel>(statusCode, result);

            if (operationResults.Success)
            {
                operationResults.Model = new AuthenticationTokenModel(json["SecureToken"]);
            }

            return operationResults;
        }
    }
}
