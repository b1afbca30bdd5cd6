using System;
using WELTANEX.Mobile.Application.Interfaces;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Services;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// One selectable server environment; SwitchTo points both the API service and the identity
    /// client factory at this environment.
    /// </summary>
    public class WeltanexEnvironment : IEnvironment
    {
        readonly IAPIService _apiService;
        readonly Uri _apiServerUri;
        readonly IdentityClientFactoryWrapper _clientFactoryWrapper;
        readonly IIdentityModelClientFactory _targetIdClientFactory;
        readonly IEnvironmentSettings _environmentSettings;
        readonly IDemoModeService _demoModeService;
        public string HumanFriendlyName{get;}

        public string Key{get;}

        public WeltanexEnvironment(IAPIService apiService, 
            IdentityClientFactoryWrapper clientFactoryWrapper,
            IEnvironmentSettings environmentSettings, 
            Uri apiServerUri, 
            IIdentityModelClientFactory idClientFactory, 
            string key, 
            string name,
            IDemoModeService demoModeService)
        {
            _apiService = apiService;
            _apiServerUri = apiServerUri;
            _clientFactoryWrapper = clientFactoryWrapper;
            _targetIdClientFactory = idClientFactory;
            _environmentSettings = environmentSettings;
            Key = key;
            HumanFriendlyName = name;
            _demoModeService = demoModeService;
        }

        /// <summary>
        /// All three steps must run together, otherwise API calls and sign-in target different
        /// servers; the key is stored last so the choice can be restored next time. Picking a
        /// server environment leaves demo mode.
        /// </summary>
        public void SwitchTo()
        {
            _demoModeService.EndDemoMode();
            _apiService.ChangeServer(_apiServerUri);
            _clientFactoryWrapper.ClientFactory = _targetIdClientFactory;
            _environmentSettings.MostRecentEnvironmentKey = Key;
        }
    }
}
