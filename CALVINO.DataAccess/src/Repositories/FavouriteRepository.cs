/*
 * Stores favourite containers in the Favourites table, keyed by ContainerId. Saving maps a
 * FavouriteModel to a row with IsFavourite set to true and replaces any row with the same
 * ContainerId. Reading sends raw SQL and fills FavouriteModel objects directly from the columns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Repositories.PersistenceModels;
using System;

namespace CALVINO.DataAccess.Repositories
{
    public class FavouriteRepository : BaseRepository, IFavouriteRepository
    {

        public FavouriteRepository(ISqliteProvider provider) : base(provider) { }

        public async Task InsertOrUpdateAsync(FavouriteModel favouriteModel)
        {
            await SqliteAsyncConnection.InsertOrReplaceAsync(FavouriteModelToPersistence(favouriteModel));
        }

        public async Task DeleteAsync(Guid containerId)
        {

            // Deletion matches on the primary key only, so a row holding just ContainerId is
            // enough, and a missing row deletes nothing.
            await SqliteAsyncConnection.DeleteAsync(FavouriteModelToPersistence(containerId));

        }

        public async Task<List<FavouriteModel>> GetFavourites()
        {
            // Columns fill FavouriteModel properties of the same name; columns with no matching
            // property are skipped.
            var sql = "SELECT * FROM Favourites";
            var items = await SqliteAsyncConnection.QueryAsync<FavouriteModel>(sql);
            return items.ToList();

        }

        private Favourites FavouriteModelToPersistence(Guid containerId)
        {
            return new Favourites
            {
                ContainerId = containerId,
                IsFavourite = true
            };

        }

        /// <summary>
        /// FullPath is not set, so each upsert clears any stored FullPath.
        /// </summary>
        private Favourites FavouriteModelToPersistence(FavouriteModel container)
        {
            return new Favourites
            {
                ContainerId = container.ContainerId,
                ContainerName = container.ContainerName,
                EnterpriseName = container.EnterpriseName,
                SiteName = container.SiteName,
                ProjectName = container.ProjectName,
                IconType  = container.IconType,           
                IsFavourite = true
            };

        }
    }
}
