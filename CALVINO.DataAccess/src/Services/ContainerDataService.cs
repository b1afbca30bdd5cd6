/*
 * Wraps the remote API's container calls for the logged-in user. Each method that reaches the API
 * first runs the base class's authentication guard. It then makes one IAPIService call, passing
 * the current user's token, inside a Telemetry.TrackTime block tagged with its arguments. A failed
 * result becomes either null or an empty sequence depending on the method, so callers must handle
 * both. Overloads that take an IContainer forward its ID. The combined inbox method chains three
 * typed inbox calls and merges their items, and a static extension class adds shortcut overloads
 * that fill in default arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.Core.Services;
using CALVINO.Core.Services.Interfaces;
using Obratra.Mobile.Telemetry;

namespace CALVINO.DataAccess.Services
{
    public class ContainerDataService : DataServiceBase, IContainerDataService
    {
        private readonly IAPIService _apiService;
        /// <summary>
        /// The base class keeps its own private copy of the context, so this one is kept to read
        /// CurrentUser.Token for each API call.
        /// </summary>
        private readonly ICoreContext _coreContext;

        public ContainerDataService(IAPIService apiService, ICoreContext coreContext)
            : base(coreContext)
        {
            _apiService = apiService;
            _coreContext = coreContext;
        }

        public async Task<IEnumerable<ContainerModel>> EnterpriseContainersAsync(CancellationToken cancellationToken)
        {
            // Asks for the direct children (recursive false) of this fixed GUID. The result gets
            // the same CanSee filtering and the same empty result on failure as any other
            // ContainerChildrenAsync call.
            return await ContainerChildrenAsync(new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF"), false, cancellationToken);
        }

        public async Task<IEnumerable<IEntitySummary>> SearchAsync(Guid containerID, string searchQuery, CancellationToken cancellationToken, bool searchDocuments = true, bool searchTasks = true, bool searchDiscussions = true, bool searchName = true, bool searchDescription = true)
        {
            // Throws NotAuthenticatedException before any telemetry or API work when the context
            // reports that no user is authenticated.
            this.EnsureIsAuthenticated();

            // The object returned by TrackTime is disposed when the block exits, after the awaited
            // API call has returned or thrown.
            using (Telemetry.TrackTime("API Search", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() },  
                { "searchQuery", searchQuery }
            }))
            {
                // The five flags are passed through unchanged. They all default to true, so a
                // caller that sets none of them searches every category.
                var result = await _apiService.SearchContainerAsync(containerID, searchQuery, _coreContext.CurrentUser.Token, cancellationToken, 
                    searchDocuments, searchTasks, searchDiscussions, searchName, searchDescription);

                // A failed search gives an empty sequence rather than null, so callers can
                // enumerate the result directly.
                return result.Success ? result.Model : Enumerable.Empty<IEntitySummary>();
            }
        }

        public async Task<IEnumerable<ContainerModel>> ContainerChildrenAsync(Guid containerID, bool recursive, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerChildren", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() },  
                { "recursive", recursive.ToString() }
                }))
            {
                var result = await _apiService.RetrieveContainerChildrenAsync(containerID, recursive, _coreContext.CurrentUser.Token, cancellationToken);

                // Where is deferred, so CanSee runs each time the caller enumerates the result,
                // not here. A failed call gives an empty sequence.
                return result.Success ? result.Model.Where(x => x.CanSee()) : Enumerable.Empty<ContainerModel>();
            } 
        }

        public async Task<ContainerModel> ContainerAsync(Guid enterpriseID, Guid containerID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API Container", new Dictionary<string, string>() 
            { 
                { "enterpriseID", enterpriseID.ToString() },  
                { "containerID", containerID.ToString() },                       
            }))
            {
                var result = await _apiService.RetrieveContainerAsync(enterpriseID, containerID, _coreContext.CurrentUser.Token, cancellationToken);

                // Unlike the children and search calls, a failure here gives null, so callers must
                // null-check.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<ContainerContentsModel> ContainerContents(Guid containerID, ContainerType containerType, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerContents", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
                { "containerType", containerType.ToString() }, 
            }))
            {
                // Only the ID, the type and the token vary per call. The other arguments are fixed
                // here and cannot be set by callers.
                var result = await _apiService.RetrieveContainerContentsAsync(containerID, containerType, false, true, 1, null, _coreContext.CurrentUser.Token, cancellationToken);

                return result.Success ? result.Model : null;
            }
        }

        public async Task<IEnumerable<CustomFieldModel>> ContainerCustomFields(Guid containerID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerCustomFields", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
            }))
            {
                var result = await _apiService.RetrieveContainerCustomFieldsAsync(containerID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null rather than an empty list.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<IEnumerable<CustomFieldModel>> ContainerCustomFields(IContainer container, CancellationToken cancellationToken)
        {
            // container.ID is read before the forwarded call, so a null container throws
            // NullReferenceException before the authentication check runs.
            return await ContainerCustomFields(container.ID, cancellationToken);
        }

        public async Task<IEnumerable<StatusModel>> ContainerStatuses(Guid containerID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerStatuses", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
            }))
            {
                var result = await _apiService.RetrieveContainerStatusesAsync(containerID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null rather than an empty list.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<IEnumerable<StatusModel>> ContainerStatuses(IContainer container, CancellationToken cancellationToken)
        {
            return await ContainerStatuses(container.ID, cancellationToken);
        }

        public async Task<IEnumerable<KeywordModel>> ContainerKeywords(Guid containerID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerKeywords", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
            }))
            {
                var result = await _apiService.RetrieveContainerKeywordsAsync(containerID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null rather than an empty list.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<IEnumerable<KeywordModel>> ContainerKeywords(IContainer container, CancellationToken cancellationToken)
        {
            return await ContainerKeywords(container.ID, cancellationToken);
        }

        public async Task<IEnumerable<UserModel>> ContainerUsers(Guid containerID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerUsers", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
            }))
            {
                var result = await _apiService.RetrieveContainerUsersAsync(containerID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null rather than an empty list.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<IEnumerable<UserModel>> ContainerUsers(IContainer container, CancellationToken cancellationToken)
        {
            return await ContainerUsers(container.ID, cancellationToken);
        }

        /// <summary>
        /// Gets the container inbox based on the inbox type provided
        /// </summary>
        public async Task<IEnumerable<IEntitySummary>> ContainerInbox(Guid containerID, EntityType inboxType, CancellationToken cancellationToken)
        {
            // The check sits outside the try, so NotAuthenticatedException still reaches the
            // caller instead of becoming an empty result.
            this.EnsureIsAuthenticated();

            // Any exception of any type thrown inside this block, from telemetry or the API call,
            // is swallowed and returns an empty sequence.
            try
            {
                using (Telemetry.TrackTime("API ContainerInbox", new Dictionary<string, string>() 
                { 
                    { "containerID", containerID.ToString() }, 
                }))
                {
                    // inboxType picks which kind of inbox items the API returns. The combined
                    // overload calls this for documents, tasks and discussions.
                    var result = await _apiService.RetrieveInboxAsync(containerID, inboxType, 0, _coreContext.CurrentUser.Token, cancellationToken);

                    // A failure reported without an exception gives null, not empty. This method
                    // therefore has two different "nothing" results, and the combined overload
                    // checks for null.
                    return result.Success ? result.Model : null;
                }
            }
            catch (Exception)
            {
                return Enumerable.Empty<IEntitySummary>();
            }
        }

        /// <summary>
        /// Get's the document discussion and task inbox items
        /// </summary>
        public async Task<IEnumerable<IEntitySummary>> ContainerInbox(Guid containerID, CancellationToken cancellationToken)
        {
            // These two stay null when cancellation stops the chain before their call, and the
            // merge step then skips them.
            IEnumerable<IEntitySummary> tasksInbox = null;
            IEnumerable<IEntitySummary> discInbox = null;

            // Documents are always requested first, and each later call runs only if the token has
            // not been cancelled yet. For example, if cancellation happens during the document
            // call, tasks and discussions are never requested and the result holds at most
            // document items.
            var docsInbox = await ContainerInbox(containerID, EntityType.Document, cancellationToken);

            if (!cancellationToken.IsCancellationRequested)
            {
                tasksInbox = await ContainerInbox(containerID, EntityType.Task, cancellationToken);

                if (!cancellationToken.IsCancellationRequested)
                {
                    discInbox = await ContainerInbox(containerID, EntityType.Discussion, cancellationToken);
                }
            }

            // Items are merged in a fixed order: documents, then tasks, then discussions.
            var results = new List<IEntitySummary>();

            if (docsInbox != null)
                results.AddRange(docsInbox);

            if (tasksInbox != null)
                results.AddRange(tasksInbox);

            if (discInbox != null)
                results.AddRange(discInbox);

            // Keeps only items that are not closed and where the user is a recipient. For example,
            // an open task with IsARecipient false is dropped. The filter is deferred and runs
            // when the caller enumerates the result.
            var filtered = results.Where(x => !x.IsClosed && x.IsARecipient);
            return filtered;
        }
    }

    /// <summary>
    /// Shortcut overloads that resolve an IContainer to its ID and default recursive to false and
    /// the container type to Unknown.
    /// </summary>
    public static class ContainerDataServiceExtensionMethods
    {
        public static async Task<IEnumerable<ContainerModel>> ContainerChildrenAsync(this IContainerDataService service, IContainer container, bool recursive, CancellationToken cancellationToken)
        {
            // As with the instance overloads, a null container throws NullReferenceException when
            // its ID is read.
            return await service.ContainerChildrenAsync(container.ID, recursive, cancellationToken);
        }

        public static async Task<IEnumerable<ContainerModel>> ContainerChildrenAsync(this IContainerDataService service, Guid containerID, CancellationToken cancellationToken)
        {
            return await service.ContainerChildrenAsync(containerID, false, cancellationToken);
        }

        public static async Task<IEnumerable<ContainerModel>> ContainerChildrenAsync(this IContainerDataService service, IContainer container, CancellationToken cancellationToken)
        {
            return await service.ContainerChildrenAsync(container.ID, false, cancellationToken);
        }

        public static async Task<ContainerContentsModel> ContainerContents(this IContainerDataService service, Guid containerID, CancellationToken cancellationToken)
        {
            // A bare ID carries no type, so ContainerType.Unknown is passed.
            return await service.ContainerContents(containerID, ContainerType.Unknown, cancellationToken);
        }

        public static async Task<ContainerContentsModel> ContainerContents(this IContainerDataService service, Guid containerID, ContainerType containerType, CancellationToken cancellationToken)
        {
            return await service.ContainerContents(containerID, containerType, cancellationToken);
        }

        public static async Task<ContainerContentsModel> ContainerContents(this IContainerDataService service, IContainer container, CancellationToken cancellationToken)
        {
            // Passes the container's own ContainerType, whereas the Guid-only overload passes
            // Unknown.
            return await service.ContainerContents(container.ID, container.ContainerType, cancellationToken);
        }
    }
}
