/*
 * Declares saving of the data-access user profile, fetching of a detailed profile by login ID and
 * access token, and retrieval of the authentication location as an AuthService.
 */
using System;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Services
{
    public interface IUserProfileService
    {
        Task SaveUserProfile(CALVINO.DataAccess.Models.UserProfileModel profile);

        Task<UserDetailProfileModel> GetProfileLoginAsync(Guid loginId, string accessToken);
     
        Task<AuthService> GetAuthLocationAsync();
    }
}
