/*
 * Declares asynchronous reads against containers: enterprise containers, a container's children, a
 * single container, search, contents, and per-container custom fields, statuses, keywords, users
 * and inbox. Every call takes a CancellationToken, and custom fields, statuses, keywords and users
 * each come as a pair of overloads, one taking a Guid and one taking an IContainer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using CALVINO.Core.Models;
using CALVINO.Core.Interfaces;

namespace CALVINO.DataAccess.Services
{
    public interface IContainerDataService
    {
        Task<IEnumerable<ContainerModel>> EnterpriseContainersAsync(CancellationToken cancellationToken);

        Task<IEnumerable<ContainerModel>> ContainerChildrenAsync(Guid containerID, bool recursive, CancellationToken cancellationToken);

        /// <summary>
        /// Takes the enterprise ID as well as the container ID, unlike the other per-container
        /// calls, which take the container ID alone.
        /// </summary>
        Task<ContainerModel> ContainerAsync(Guid enterpriseID, Guid containerID, CancellationToken cancellationToken);

        /// <summary>
        /// All five scope flags default to true, so a caller that passes only the query gets every
        /// scope and sets to false only the ones it wants to leave out.
        /// </summary>
        Task<IEnumerable<IEntitySummary>> SearchAsync(Guid containerID, string searchQuery, CancellationToken cancellationToken,
                                                                    bool searchDocuments = true,
                                                                    bool searchTasks = true,
                                                                    bool searchDiscussions = true,
                                                                    bool searchName = true,
                                                                    bool searchDescription = true);

        /// <summary>
        /// Needs the ContainerType along with the container ID.
        /// </summary>
        Task<ContainerContentsModel> ContainerContents(Guid containerID, ContainerType containerType, CancellationToken cancellationToken);

        Task<IEnumerable<CustomFieldModel>> ContainerCustomFields(Guid containerID, CancellationToken cancellationToken);

        Task<IEnumerable<CustomFieldModel>> ContainerCustomFields(IContainer container, CancellationToken cancellationToken);

        Task<IEnumerable<StatusModel>> ContainerStatuses(Guid containerID, CancellationToken cancellationToken);

        Task<IEnumerable<StatusModel>> ContainerStatuses(IContainer container, CancellationToken cancellationToken);

        Task<IEnumerable<KeywordModel>> ContainerKeywords(Guid containerID, CancellationToken cancellationToken);

        Task<IEnumerable<KeywordModel>> ContainerKeywords(IContainer container, CancellationToken cancellationToken);

        Task<IEnumerable<UserModel>> ContainerUsers(Guid containerID, CancellationToken cancellationToken);

        Task<IEnumerable<UserModel>> ContainerUsers(IContainer container, CancellationToken cancellationToken);

        Task<IEnumerable<IEntitySummary>> ContainerInbox(Guid containerID, CancellationToken cancellationToken);

        /// <summary>
        /// Adds an EntityType to the request; the overload above takes only the container ID.
        /// </summary>
        Task<IEnumerable<IEntitySummary>> ContainerInbox(Guid containerID, EntityType inboxType, CancellationToken cancellationToken);
    }
}
