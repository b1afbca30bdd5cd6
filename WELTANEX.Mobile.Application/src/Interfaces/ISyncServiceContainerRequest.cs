using System.Threading;
using System.Threading.Tasks;

namespace WELTANEX.Mobile.Application.Interfaces
{
    // interface that allows us to process different types of request the same way
    public interface ISyncServiceContainerRequest
    {
        // use the semaphore.Release() at the end of the body of your ProcessRequest.
        Task ProcessRequest(int maxRetryAttempts, int retryWaitPeriodMilliseconds, SemaphoreSlim semaphore);
    }
}
