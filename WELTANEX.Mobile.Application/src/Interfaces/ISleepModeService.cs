/*
 * Declares running an asynchronous function under the service's no-sleep handling and returning
 * its result.
 */
using System;
using System.Threading.Tasks;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface ISleepModeService
    {
        Task<T> DoWithoutSleepAsync<T>(Func<Task<T>> task);
    }
}
