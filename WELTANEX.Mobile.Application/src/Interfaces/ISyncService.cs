using System;
using System.Threading;
using System.Threading.Tasks;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Background queue of container refreshes. Each request runs its network call when processed
    /// and passes the result to an optional callback.
    /// </summary>
    public interface ISyncService
    {
        /// <summary>
        /// Adds a data entry for a background service to perform network request for better refresh data
        /// </summary>
        /// <typeparam name="T">Type of the response from the network.</typeparam>
        /// <param name="containerId">Container or Enterprise Id which the request requires.</param>
        /// <param name="dataRequest">The network request when the background service is ready.</param>
        /// <param name="updatedDataCallback">An optional call back for the network data the background service executes.</param>
        /// <param name="cancellationToken">Cancellation token to trigger cancellation of the request by the cacller.</param>
        void AddContainerRequest<T>(Guid containerId,
                                    Func<CancellationToken, Task<T>> dataRequest,
                                    Func<Guid, T, Task> updatedDataCallback,
                                    CancellationToken cancellationToken);

        /// <summary>
        /// Clears all entries to avoid refreshing the data
        /// </summary>
        Task ClearAllRequests();

        /// <summary>
        /// Process a single request in the queue
        /// </summary>
        Task ProcessSingleRequest();

        /// <summary>
        /// Starts a listener to look for a queue with request that need to be processed
        /// </summary>
        void StartRequestStackListener();
    }
}
