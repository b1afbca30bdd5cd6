using System;

namespace CALVINO.Core.Models
{
	/// <summary>
	/// Plain holder for sign-in tokens; no field is checked or filled here, so any may be null or
	/// default.
	/// </summary>
	public class AuthenticationTokenModel
	{
		public string ID { get; set; }
		public string Token { get; set; }
        public string BearerToken { get; set; }
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
        public Guid ProfileId { get; set; }
        public Guid SessionTokenId { get; set; }
        public DateTime AccessTokenExpiration { get; set; }
        public string IdentityToken { get; set; }
    }
}
