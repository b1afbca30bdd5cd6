/*
 * Declares asynchronous upsert and listing of favourites, with deletion keyed by a container Guid
 * rather than by a FavouriteModel.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using CALVINO.Core.Models;

namespace CALVINO.DataAccess.Repositories
{
    public interface IFavouriteRepository
    {
        Task InsertOrUpdateAsync(FavouriteModel favModel);
        Task DeleteAsync(Guid containerId);
        Task<List<FavouriteModel>> GetFavourites();
    }
}
