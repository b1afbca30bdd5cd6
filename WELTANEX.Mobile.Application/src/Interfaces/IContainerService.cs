using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WELTANEX.Mobile.Application.ViewModels.DocumentTree;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Responsible for fetching data from various containers
    /// Attempts to manage the local cache when network and local data co-exist,
    /// typically the latest network data should take precedence.
    /// </summary>
    public interface IContainerService
    {
        /// <summary>
        /// Id used as the parent when enterprises are cached, since enterprises have no real parent
        /// container.
        /// </summary>
        Guid EnterpriseParentId { get; }

        /// <summary>
        /// Gets a flat list of all the enterprises the user has access to.
        /// </summary>
        /// <returns>A list of all enterprises the user has access to.</returns>
        Task<IEnumerable<ContainerModel>> GetEnterprisesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Gets a list of enterprises from the network regardless of cache state
        /// Will update the cache for said items on success.
        /// </summary>
        /// <param name="cancellationToken">Used to terminate network request in the event of a cancellation.</param>
        /// <returns>A list of containers, note that this call does not internally handle exceptions, this allows for the caller to better surface offline state.</returns>
        Task<IEnumerable<ContainerModel>> GetEnterprisesWithNetworkUpdateAsync(CancellationToken cancellationToken);

        // Handles updating cache when an external process has performed a POST, PATCH, PUT
        // Use sparingly as this fully overwrite cache table with new dataset.
        Task UpdateCacheAsync(Guid containerId, IEnumerable<ContainerModel> newData);

        /// <summary>
        /// Gets the union of the most current network action and the last cached action.
        /// This will always attempt to get the latest network action, if it fails, returns cache.
        /// Note that this call does not throw/yield any network exceptions as the viewmodels may
        /// not always want to handle network outages.
        /// </summary>
        /// <param name="containerId">Container or Enterprise to grab the children of.</param>
        /// <param name="cancellationToken">Used to terminate network request in the event of a cancellation.</param>
        /// <returns>A union of local and network content</returns>
        Task<IEnumerable<ContainerModel>> GetContainerChildrenAsync(Guid containerId, CancellationToken cancellationToken);

        /// <summary>
        /// Re-Gets the union of the most current network action and the last cached action.
        /// This will always attempt to get the latest network action, if it fails, returns cache.
        /// Note that this call does not throw/yield any network exceptions as the viewmodels may
        /// not always want to handle network outages.
        /// </summary>
        /// <param name="containerId">Container or Enterprise to grab the children of.</param>
        /// <param name="cancellationToken">Used to terminate network request in the event of a cancellation.</param>
        /// <returns>A list of containers, note that this call does not internally handle exceptions, this allows for the caller to better surface offline state.</returns>
        Task<IEnumerable<ContainerModel>> GetContainerChildrenWithNetworkUpdateAsync(Guid containerId, CancellationToken cancellationToken);

        /// <summary>
        /// Gets a label view summary from cache -> or from the network.
        /// </summary>
        /// <param name="documentId">Id of the document</param>
        /// <param name="cancellationToken">Used to terminate network request in the event of a cancellation.</param>
        Task<DocumentSummaryModel> GetDocumentAsync(Guid documentId, CancellationToken cancellationToken);

        /// <summary>
        /// Gets more information about a given container id
        /// </summary>
        /// <param name="containerId">Id of the container to search for.</param>
        /// <param name="cancellationToken">Used to terminate network request in the event of a cancellation.</param>
        Task<ContainerModel> GetContainer(Guid containerId, CancellationToken cancellationToken);

        /// <summary>
        /// Performs a join on the network and local contents
        /// Will always attempt to get the latest network content, if it is unable to get the latest, then it will use
        /// the latest available local result.
        /// </summary>
        /// <param name="containerId">Id of the container to search for.</param>
        /// <param name="containerType">The expected type of the container.</param>
        /// <param name="cancellationToken">Used to terminate network request in the event of a cancellation.</param>
        Task<ContainerContentsModel> GetContainerContentsAsync(Guid containerId, ContainerType containerType, CancellationToken cancellationToken);

        /// <summary>
        /// Performs a join on the network and local contents
        /// Will always attempt to get the latest network content, if it is unable to get the latest, then it will
        /// not surface any cached results. Allows the user more insight and context into the network results.
        /// </summary>
        /// <param name="containerId">Id of the container to search for.</param>
        /// <param name="containerType">The expected type of the container.</param>
        /// <param name="cancellationToken">Used to terminate network request in the event of a cancellation.</param>
        Task<ContainerContentsModel> GetContainerContentsWithNetworkUpdateAsync(Guid containerId, ContainerType containerType, CancellationToken cancellationToken);

        /// <summary>
        /// Gets a list of all ancestor containers above the given container Id. This is to fully build up a breadcrumb list of containers
        /// from a starting point (ideally the currently viewed container id) back to the Enterprise and its root container.
        /// If the given container Id is unknown, then a null result is returned.
        /// </summary>
        /// <param name="containerId">the container at the base of the breadcrumb</param>
        /// <returns>All ancestor containers above the given container Id</returns>
        Task<IEnumerable<ContainerModel>> GetContainerAncestors(Guid containerId);

        /// <summary>
        /// A method for when the given user/caller has updated the state of the container contents
        /// an external source, this allows the application to ensure that any local results are in sync with
        /// the most current data.
        /// </summary>
        /// <param name="containerId">Container id in which the data will be verified with.</param>
        /// <param name="contents">The contents to be compared against</param>
        Task UpdateContentsCacheAsync(Guid containerId, ContainerContentsModel contents);

        /// <summary>
        /// A method for when the user favourites a container
        /// </summary>
        /// <param name="favModel">Line in which will be favourited</param>
        Task UpdateFavourite(DocumentTreeLineViewModel favModel);

        /// <summary>
        /// A method to remove the favourite of a container
        /// </summary>
        /// <param name="container">Favourite which will be removed</param>
        Task<bool> RemoveFavourite(FavouriteModel container);

        /// <summary>
        /// A method for getting a list of favourites for specifically current logged in user.
        /// </summary>
        Task<List<FavouriteModel>> GetFavouritesAsync();
    }
}
