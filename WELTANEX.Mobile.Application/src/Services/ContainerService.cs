/*
 * Serves the container browser from the local cache and keeps that cache fresh. Each
 * WithNetworkUpdate method first returns what the repositories hold now, then queues a fetch on
 * the sync service; the fetch's result later goes to UpdateCacheAsync or UpdateContentsCacheAsync.
 * Those methods upsert the fresh rows, drop rows that are no longer present, and publish
 * CacheUpdatedEvent so views can reload. The favourite methods build favourite records from a
 * container and its ancestors. `_containerType` is state that the queued contents callback sets
 * before RetrieveVCItems reads it.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Repositories;
using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Resources;
using WELTANEX.Mobile.Application.ViewModels.DocumentTree;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// This service is concerned about container (file explorer) requests
    /// </summary>
    public class ContainerService : IContainerService
    {
        private readonly IContainerDataService _containerDataService;
        private readonly IContainerRepository _containerRepositoryWrapper;
        private readonly IDocumentSummaryRepository _documentRepositoryWrapper;
        private readonly IAttachmentSummaryRepository _attachmentRepositoryWrapper;
        private readonly IFavouriteRepository _favouriteRepositoryWrapper;
        private readonly ISyncService _syncService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Enterprises have no real parent, so this fixed GUID stands in as their parent key. It is
        /// used both to read enterprises from the cache and to key their sync request, so those two
        /// must match.
        /// </summary>
        public Guid EnterpriseParentId => new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");
        /// <summary>
        /// Starts as Unknown, so RetrieveVCItems treats contents as non-VC until a contents request
        /// sets a real type.
        /// </summary>
        private ContainerType _containerType { get; set; } = ContainerType.Unknown;



        /// <summary>
        /// UpdateCacheAsync stores only children whose type is in this list. Any other type from
        /// the server is left out of the cache.
        /// </summary>
        private static readonly List<ContainerType> AllowedContainerTypes = new List<ContainerType>
        {
            ContainerType.Enterprise,
            ContainerType.Site,
            ContainerType.Project,
            ContainerType.DocumentFolder,
            ContainerType.VCForm,
            ContainerType.VCTeam,
            ContainerType.VCInsPoint,
            ContainerType.VCTest
        };

        public ContainerService(IContainerDataService containerDataService,
            IContainerRepository containerRepositoryWrapper,
            IDocumentSummaryRepository documentRepositoryWrapper,
            IAttachmentSummaryRepository attachmentRepositoryWrapper,
            IFavouriteRepository favouriteRepositoryWrapper,
            ISyncService syncService,
            IEventAggregator eventAggregator)
        {
            _containerDataService = containerDataService;
            _containerRepositoryWrapper = containerRepositoryWrapper;
            _documentRepositoryWrapper = documentRepositoryWrapper;
            _attachmentRepositoryWrapper = attachmentRepositoryWrapper;
            _favouriteRepositoryWrapper = favouriteRepositoryWrapper;
            _syncService = syncService;
            _eventAggregator = eventAggregator;
        }

        public async Task<IEnumerable<ContainerModel>> GetEnterprisesAsync(CancellationToken cancellationToken)
        {
            return await _containerRepositoryWrapper.GetChildContainersAsync(EnterpriseParentId);
        }

        /// <summary>
        /// Returns the cached enterprises at once, which may be empty on first launch. It then
        /// queues a server fetch, and the CacheUpdatedEvent for EnterpriseParentId signals when the
        /// fresh list is in the cache.
        /// </summary>
        public async Task<IEnumerable<ContainerModel>> GetEnterprisesWithNetworkUpdateAsync(CancellationToken cancellationToken)
        {
            IEnumerable<ContainerModel> enterprises = await GetEnterprisesAsync(cancellationToken);

            _syncService.AddContainerRequest(EnterpriseParentId, async token =>
                await _containerDataService.EnterpriseContainersAsync(token), UpdateCacheAsync, cancellationToken);

            return enterprises;
        }

        public async Task UpdateCacheAsync(Guid containerId, IEnumerable<ContainerModel> newData)
        {
            // Collects the IDs of allowed children only. For example, if three models arrive and
            // one has a type outside AllowedContainerTypes, two are upserted and only their two
            // IDs form the keep list. The third is neither stored nor kept.
            List<Guid> validChildContainerIds = new List<Guid>();
            var containerRepository = _containerRepositoryWrapper;

            foreach (var model in newData)
            {
                if (IsAllowedContainerType(model))
                {
                    await containerRepository.InsertOrUpdateAsync(model);
                    validChildContainerIds.Add(model.ID);
                }
            }

            // Runs after all upserts, so the keep list is complete. The event follows last, so
            // subscribers read the final state of the cache.
            await containerRepository.DeleteAllExceptAsync(containerId, validChildContainerIds);
            PublishCacheUpdatedEvent(containerId);
        }

        private bool IsAllowedContainerType(ContainerModel model)
        {
            return AllowedContainerTypes.Contains(model.ContainerType);
        }

        private void PublishCacheUpdatedEvent(Guid containerId)
        {
            _eventAggregator.GetEvent<CacheUpdatedEvent>().Publish(containerId);
        }
        public async Task<IEnumerable<ContainerModel>> GetContainerChildrenAsync(Guid containerId, CancellationToken cancellationToken)
        {
            return await _containerRepositoryWrapper.GetChildContainersAsync(containerId);
        }

        /// <summary>
        /// Same cache-then-refresh pattern as the enterprise method, scoped to one parent. The
        /// `false` argument is passed through to the data service as it stands.
        /// </summary>
        public async Task<IEnumerable<ContainerModel>> GetContainerChildrenWithNetworkUpdateAsync(Guid containerId, CancellationToken cancellationToken)
        {
            var containers = await GetContainerChildrenAsync(containerId, cancellationToken);

            _syncService.AddContainerRequest(containerId, async token =>
                await _containerDataService.ContainerChildrenAsync(containerId, false, token), UpdateCacheAsync, cancellationToken);

            return containers;
        }

        public async Task<ContainerModel> GetContainer(Guid containerId, CancellationToken cancellationToken)
        {
            return await _containerRepositoryWrapper.GetContainer(containerId);
        }

        /// <summary>
        /// Reads from the cache only. VC container types read attachment rows keyed by the VC; all
        /// other types read document rows keyed by the container. Discussions and tasks are always
        /// returned empty here.
        /// </summary>
        public async Task<ContainerContentsModel> GetContainerContentsAsync(Guid containerId, ContainerType containerType, CancellationToken cancellationToken)
        {

            var documents = ContainerHelper.IsVCType(containerType) ?
                await _attachmentRepositoryWrapper.GetDocumentsByVCAsync(containerId) : await _documentRepositoryWrapper.GetDocumentsByContainerAsync(containerId);

            ContainerContentsModel contents = new ContainerContentsModel()
            {
                Discussions = Enumerable.Empty<DiscussionSummaryModel>(),
                Tasks = Enumerable.Empty<TaskSummaryModel>(),
                Documents = documents
            };

            return contents;
        }

        public async Task<DocumentSummaryModel> GetDocumentAsync(Guid documentId, CancellationToken cancellationToken)
        {
            return await _documentRepositoryWrapper.GetDocumentByDocumentIDAsync(documentId);
        }

        public async Task<ContainerContentsModel> GetContainerContentsWithNetworkUpdateAsync(Guid containerId, ContainerType containerType, CancellationToken cancellationToken)
        {
            var contents = await GetContainerContentsAsync(containerId, containerType, cancellationToken);

            // Stored on the service as the queued refresh runs (the queue runs one request at a
            // time), so UpdateContentsCacheAsync caches attachments for this request's type.
            _syncService.AddContainerRequest(containerId, async token =>
                await _containerDataService.ContainerContents(containerId, containerType, token), (id, contents) => { _containerType = containerType; return UpdateContentsCacheAsync(id, contents); }, cancellationToken);

            return contents;
        }

        /// <summary>
        /// Applies a server contents result in a fixed order. Document rows are upserted, then
        /// stale documents under this container are deleted, then attachments are synced for VC
        /// types. The event is published only after both tables are updated.
        /// </summary>
        public async Task UpdateContentsCacheAsync(Guid containerId, ContainerContentsModel contents)
        {
            List<Guid> presentDocumentIds = new List<Guid>();
            var documentSummaryRepository = _documentRepositoryWrapper;
            foreach (var docSummary in contents.Documents)
            {
                await documentSummaryRepository.InsertOrUpdateAsync(docSummary);
                presentDocumentIds.Add(docSummary.ID);
            }


            await documentSummaryRepository.DeleteAllExceptAsync(containerId, presentDocumentIds);

            await RetrieveVCItems(containerId, contents);

            PublishCacheUpdatedEvent(containerId);
        }

        /// <summary>
        /// Works as a toggle driven by the item's current state. An item already marked favourite
        /// is deleted by its ID; otherwise a new favourite record is built from the container and
        /// stored.
        /// </summary>
        public async Task UpdateFavourite(DocumentTreeLineViewModel itemFavourite)
        {
            var repository = _favouriteRepositoryWrapper;
            if (itemFavourite.IsFavourite == true)
            {
                await repository.DeleteAsync(itemFavourite.ID);
            }
            else
            {
                var favouriteModel = await CreateFavouriteModel(itemFavourite.ID);
                await repository.InsertOrUpdateAsync(favouriteModel);
            }


        }

        /// <summary>
        /// Also a toggle, despite its name. It returns the state after the call: false when an
        /// existing favourite was deleted, true when one was created.
        /// </summary>
        public async Task<bool> RemoveFavourite(FavouriteModel itemFavourite)
        {
            var isFavourite = false;
            if (itemFavourite.IsFavourite)
            {
                await _favouriteRepositoryWrapper.DeleteAsync(itemFavourite.ContainerId);
                isFavourite = false;
            }
            else
            {
                var favouriteModel = await CreateFavouriteModel(itemFavourite.ContainerId);
                await _favouriteRepositoryWrapper.InsertOrUpdateAsync(favouriteModel);
                isFavourite = true;
            }

            return isFavourite;

        }

        /// <summary>
        /// Builds the favourite record from cached data. For each of Enterprise, Site and Project,
        /// it takes the name of the first ancestor of that type, or an empty string when there is
        /// none. For example, ancestors [Enterprise "E1", Project "P1"] give EnterpriseName "E1",
        /// SiteName "" and ProjectName "P1".
        /// </summary>
        public async Task<FavouriteModel> CreateFavouriteModel(Guid containerID)
        {
            var contents = await GetContainerAncestors(containerID);
            string Enterprise = contents.Where(x => x.ContainerType == ContainerType.Enterprise).FirstOrDefault() != null ? contents.Where(x => x.ContainerType == ContainerType.Enterprise).FirstOrDefault().Name : string.Empty;
            string Site = contents.Where(x => x.ContainerType == ContainerType.Site).FirstOrDefault() != null ? contents.Where(x => x.ContainerType == ContainerType.Site).FirstOrDefault().Name : string.Empty;
            string Project = contents.Where(x => x.ContainerType == ContainerType.Project).FirstOrDefault() != null ? contents.Where(x => x.ContainerType == ContainerType.Project).FirstOrDefault().Name : string.Empty;

            var containerRepository = _containerRepositoryWrapper;
            // The container itself supplies the name, ID and icon type. It is read from the
            // container cache, not from the ancestor list.
            var container = await containerRepository.GetContainer(containerID);
            FavouriteModel favouriteModel = new FavouriteModel()
            {
                IsFavourite = true,
                ContainerName = container.Name,
                ContainerId = container.ID,
                IconType = container.ContainerType,
                EnterpriseName = Enterprise,
                SiteName = Site,
                ProjectName = Project
            };
            return favouriteModel;
        }

        public async Task<List<FavouriteModel>> GetFavouritesAsync()
        {
            return await _favouriteRepositoryWrapper.GetFavourites();
        }

        public async Task<IEnumerable<ContainerModel>> GetContainerAncestors(Guid containerId)
        {
            return await _containerRepositoryWrapper.GetContainerAncestors(containerId);
        }

        /// <summary>
        /// Only acts when the type of the contents being cached is a VC type; attachments are keyed
        /// by ItemRevisionId, not ID.
        /// </summary>
        public async Task RetrieveVCItems(Guid containerId, ContainerContentsModel contents)
        {
            // `_containerType` is the type stored by the most recent contents callback. While it
            // is still Unknown, or a non-VC type, attachments are left untouched.
            if (ContainerHelper.IsVCType(_containerType))
            {
                List<Guid> presentAttachmentIds = new List<Guid>();
                var attachmentSummaryRepository = _attachmentRepositoryWrapper;
                foreach (var attachmentSummary in contents.Attachments)
                {
                    await attachmentSummaryRepository.InsertOrUpdateAsync(attachmentSummary);
                    // Attachments are collected by ItemRevisionId, so the keep list passed to
                    // DeleteAllExceptAsync holds revision IDs, not row IDs.
                    presentAttachmentIds.Add(attachmentSummary.ItemRevisionId);
                }

                await attachmentSummaryRepository.DeleteAllExceptAsync(containerId, presentAttachmentIds);
            }
        }
    }
}
