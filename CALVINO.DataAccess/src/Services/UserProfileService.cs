/*
 * Combines local profile storage with remote profile and authentication lookups. Saving goes only
 * to the repository, while both reads go only to the API inside telemetry timing scopes, with
 * nothing cached in between.
 */
using System;
using System.Threading.Tasks;
using Obratra.Mobile.Telemetry;
using CALVINO.Core.Models;
using CALVINO.Core.Services;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Repositories;

namespace CALVINO.DataAccess.Services
{
    public class UserProfileService : IUserProfileService
    {
        private readonly IUserProfileRepository _userProfileRepositoryWrapper;
        private IAPIService _apiService;


        public UserProfileService(
            IUserProfileRepository userProfileRepositoryWrapper,
            IAPIService aPIService)
        {
            _userProfileRepositoryWrapper = userProfileRepositoryWrapper;
            _apiService = aPIService;
        }

        public async Task SaveUserProfile(Models.UserProfileModel profile)
        {
            await _userProfileRepositoryWrapper.SaveAsync(profile);
        }

        public async Task<UserDetailProfileModel> GetProfileLoginAsync(Guid loginId, string accessToken)
        {

            using (Telemetry.TrackTime("API GetProfileLoginAsync", new System.Collections.Generic.Dictionary<string, string>() { { "loginId", loginId.ToString() } }))
            {
                // Unlike the data services, there is no authentication check and the token comes
                // from the caller.
                var result = await _apiService.GetProfileAsync(loginId, accessToken);

                // result.Model is returned without checking a success flag, so callers get
                // whatever model the result holds.
                return result.Model;
            }
        }

        public async Task<AuthService> GetAuthLocationAsync()
        {

            // This scope is created without telemetry properties because the call takes no
            // arguments.
            using (Telemetry.TrackTime("API GetAuthLocation"))
            {
                return await _apiService.GetAuthServiceAsync();
            }
        }
    }
}
