using System;
using System.Threading;
using System.Threading.Tasks;

namespace CALVINO.Core.Services
{
    internal static class TaskExtensions
    {
        /// <summary>Extension method to check cancellation support.</summary>
        public async static Task<TResult> HandleCancellation<TResult>(this Task<TResult> asyncTask
                                                                    , CancellationToken cancellationToken)
        {
            // Completes only on cancellation; the wrapped task keeps running and is not stopped by
            // this helper.
            var tcs = new TaskCompletionSource<TResult>();
            var registration = cancellationToken.Register(() => tcs.TrySetCanceled());
            var first = await Task.WhenAny(asyncTask, tcs.Task);
            registration.Dispose();
            if (first == tcs.Task)
            {
                // Observes a later fault of the abandoned task so its exception is not left
                // unobserved once the caller has moved on, without waiting for it.
                asyncTask.ContinueWith(x => asyncTask.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            }
            // Awaiting the cancelled source throws TaskCanceledException; otherwise yields the
            // original result or rethrows its fault.
            return await first;
        }
    }
}
