/*
 * Declares asynchronous reading of a user profile by string user ID and saving of one, both using
 * the profile type from CALVINO.DataAccess.Models rather than CALVINO.Core.Models.
 */
using Obratra.Mobile.Telemetry;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Services;
using System.Threading.Tasks;

namespace CALVINO.DataAccess.Repositories
{
    public interface IUserProfileRepository
    {
        /// <summary>
        /// Fully qualified because CALVINO.Core.Models is also imported.
        /// </summary>
        Task<CALVINO.DataAccess.Models.UserProfileModel> GetByUserIdAsync(string userId);

        Task SaveAsync(CALVINO.DataAccess.Models.UserProfileModel profile);
    }
}
