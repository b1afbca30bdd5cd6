using CALVINO.Core.Services.Interfaces;

namespace CALVINO.Core.Services
{
    /// <summary>
    /// Holds one API service for the context that creates it; its server is set through
    /// ChangeServer.
    /// </summary>
    public class CoreServicesFactory : ICoreServicesFactory
    {
        public CoreServicesFactory()
        {
            APIService = new APIService();
        }

        public IAPIService APIService { get; private set; }
    }
}
