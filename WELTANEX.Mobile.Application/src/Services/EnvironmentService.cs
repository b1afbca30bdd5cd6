using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// The environments listed in the settings file shipped with the app (Resources/environments.json:
    /// key, name and API server address of each), followed by the demo environment. Each environment
    /// has its own identity client factory. WELTANEX_API_URL, when set, replaces every API server
    /// address of the file.
    /// </summary>
    public class EnvironmentService : IEnvironmentService
    {
        private const string EnvironmentsResourceName = "WELTANEX.Mobile.Application.Resources.environments.json";
        private const string ApiServerUrlVariable = "WELTANEX_API_URL";

        private readonly IEnvironmentSettings _environmentSettings;
        private readonly List<IEnvironment> _environments = new List<IEnvironment>();

        public EnvironmentService(IAPIService apiService,
            IdentityClientFactoryWrapper clientFactoryWrapper,
            IEnvironmentSettings environmentSettings,
            IDemoModeService demoModeService,
            IAppSettingsService appSettingsService)
        {
            _environmentSettings = environmentSettings;

            var apiServerUrlOverride = Environment.GetEnvironmentVariable(ApiServerUrlVariable);
            foreach (var environment in ReadEnvironmentsFile()["Environments"])
            {
                var key = environment.Value<string>("Key");
                var apiServerUri = new Uri(string.IsNullOrEmpty(apiServerUrlOverride) ? environment.Value<string>("ApiServerUrl") : apiServerUrlOverride);

                _environments.Add(new WeltanexEnvironment(apiService, clientFactoryWrapper, environmentSettings, apiServerUri,
                    new IdentityModelClientFactory(key, appSettingsService), key, environment.Value<string>("Name"), demoModeService));
            }
            _environments.Add(new DemoEnvironment(demoModeService));
        }

        public IEnumerable<IEnvironment> GetEnvironments()
        {
            return _environments;
        }

        /// <summary>
        /// True when no kept environment key names one of the environments. Otherwise the kept
        /// environment is made the active one again (API server and sign-in server), so the app can
        /// carry on where it was.
        /// </summary>
        public bool EnvironmentSelectionNeeded()
        {
            var environment = _environments.FirstOrDefault(e => e.Key == _environmentSettings.MostRecentEnvironmentKey);
            if (environment == null) return true;

            environment.SwitchTo();
            return false;
        }

        private static JObject ReadEnvironmentsFile()
        {
            using (var stream = typeof(EnvironmentService).Assembly.GetManifestResourceStream(EnvironmentsResourceName))
            using (var reader = new StreamReader(stream))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }
    }
}
