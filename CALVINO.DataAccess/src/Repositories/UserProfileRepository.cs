using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using CALVINO.DataAccess.Constants;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Repositories
{
    /// <summary>
    /// Stores user profiles, looked up by their external UserID string.
    /// </summary>
    public class UserProfileRepository : BaseRepository, IUserProfileRepository
    {
        private readonly MapperConfiguration configuration;


        public UserProfileRepository(ISqliteProvider sqliteProvider) : base(sqliteProvider)
        {
            // Identity map from UserProfileModel to itself, checked once at construction so bad
            // configuration fails early.
            configuration = new MapperConfiguration(cfg => cfg.CreateMap<UserProfileModel, UserProfileModel>());
            configuration.AssertConfigurationIsValid();
        }

        /// <summary>
        ///     Retrieves the UserProfileModel linked to the given source external userId
        /// </summary>
        /// <param name="userId">Contains the userId from vault</param>
        /// <returns>  Retrieves the UserProfileModel linked to the given source external userId, or null if not found </returns>
        public async Task<UserProfileModel> GetByUserIdAsync(string userId)
        {
            return await SqliteAsyncConnection.Table<UserProfileModel>().Where(upm => upm.UserID == userId).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Inserts a new profile, or updates the stored one when a profile with the same UserID
        /// exists.
        /// </summary>
        public async Task SaveAsync(UserProfileModel profile)
        {
            var currentProfile = await GetByUserIdAsync(profile.UserID);
            if (currentProfile == null)
            {
                await SqliteAsyncConnection.InsertAsync(profile); 
            }
            else
            {
                var mapper = configuration.CreateMapper();
                // Map with one argument returns a new object copied from profile, so the stored
                // row's ID is carried over first for the update to find that row.
                profile.ID = currentProfile.ID;
                currentProfile = mapper.Map<UserProfileModel, UserProfileModel>(profile);
                await SqliteAsyncConnection.UpdateAsync(currentProfile);
            }

        }
    }
}
