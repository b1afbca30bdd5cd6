using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.Core.Services.Interfaces;

namespace CALVINO.Core.Services
{
    /// <summary>
    /// Provides access to the service classes
    /// </summary>
    public interface ICoreServicesFactory
    {
        /// <summary>
        /// Gets an instance of the API Service
        /// </summary>
        IAPIService APIService { get; }
    }
}
