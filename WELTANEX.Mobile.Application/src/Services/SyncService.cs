using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.DataAccess.Services;
using Prism.Events;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Interfaces;
using Xamarin.Essentials;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Runs queued container requests one at a time in the background. A failed network call is
    /// tried again after a wait; the result of a successful one goes to the request's callback.
    /// NetworkActivityEvent is published true when a request starts and false once the queue is
    /// empty. Offline (offline mode set or no network access) nothing is queued, so the app shows
    /// only what is cached.
    /// </summary>
    public class SyncService : ISyncService
    {
        private const int MaxRetryAttempts = 3;
        private const int RetryWaitPeriodMilliseconds = 2000;

        private readonly IEventAggregator _eventAggregator;
        private readonly ICommonSettings _commonSettings;
        private readonly ConcurrentQueue<ISyncServiceContainerRequest> _requests = new ConcurrentQueue<ISyncServiceContainerRequest>();
        /// <summary>
        /// Held by the running request, which releases it when done.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Counts the requests added, so the listener wakes for each.
        /// </summary>
        private readonly SemaphoreSlim _requestAdded = new SemaphoreSlim(0);
        private Task _listener;

        public SyncService(IEventAggregator eventAggregator, ICommonSettings commonSettings)
        {
            _eventAggregator = eventAggregator;
            _commonSettings = commonSettings;
        }

        public void AddContainerRequest<T>(Guid containerId,
                                           Func<CancellationToken, Task<T>> dataRequest,
                                           Func<Guid, T, Task> updatedDataCallback,
                                           CancellationToken cancellationToken)
        {
            if (_commonSettings.OfflineMode || Connectivity.NetworkAccess == NetworkAccess.None) return;

            _requests.Enqueue(new ContainerRequest<T>(containerId, dataRequest, updatedDataCallback, cancellationToken));
            _requestAdded.Release();
        }

        public Task ClearAllRequests()
        {
            while (_requests.TryDequeue(out _))
            {
            }
            return Task.CompletedTask;
        }

        public async Task ProcessSingleRequest()
        {
            if (!_requests.TryDequeue(out var request)) return;

            _eventAggregator.GetEvent<NetworkActivityEvent>().Publish(true);
            await _semaphore.WaitAsync();
            await request.ProcessRequest(MaxRetryAttempts, RetryWaitPeriodMilliseconds, _semaphore);
            if (_requests.IsEmpty)
            {
                _eventAggregator.GetEvent<NetworkActivityEvent>().Publish(false);
            }
        }

        /// <summary>
        /// Starts the background loop once; later calls do nothing.
        /// </summary>
        public void StartRequestStackListener()
        {
            if (_listener != null) return;

            _listener = Task.Run(async () =>
            {
                while (true)
                {
                    await _requestAdded.WaitAsync();
                    await ProcessSingleRequest();
                }
            });
        }

        private class ContainerRequest<T> : ISyncServiceContainerRequest
        {
            private readonly Guid _containerId;
            private readonly Func<CancellationToken, Task<T>> _dataRequest;
            private readonly Func<Guid, T, Task> _updatedDataCallback;
            private readonly CancellationToken _cancellationToken;

            public ContainerRequest(Guid containerId, Func<CancellationToken, Task<T>> dataRequest, Func<Guid, T, Task> updatedDataCallback, CancellationToken cancellationToken)
            {
                _containerId = containerId;
                _dataRequest = dataRequest;
                _updatedDataCallback = updatedDataCallback;
                _cancellationToken = cancellationToken;
            }

            /// <summary>
            /// Runs in the background, so a request that still fails after its last attempt, or is
            /// cancelled, is dropped.
            /// </summary>
            public async Task ProcessRequest(int maxRetryAttempts, int retryWaitPeriodMilliseconds, SemaphoreSlim semaphore)
            {
                try
                {
                    for (var attempt = 0; ; attempt++)
                    {
                        T result;
                        try
                        {
                            result = await _dataRequest(_cancellationToken);
                        }
                        catch (Exception ex) when (attempt < maxRetryAttempts && !(ex is OperationCanceledException))
                        {
                            await Task.Delay(retryWaitPeriodMilliseconds, _cancellationToken);
                            continue;
                        }

                        if (_updatedDataCallback != null)
                        {
                            await _updatedDataCallback(_containerId, result);
                        }
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"SyncService: request for {_containerId} dropped: {ex.Message}");
                }
                finally
                {
                    semaphore.Release();
                }
            }
        }
    }
}
