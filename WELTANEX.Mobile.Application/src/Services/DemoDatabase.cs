using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Repositories;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// The demo database shipped with the app (Resources/demo.json): the demo user, and the containers
    /// and documents written through the repositories into the demo user's own database the first time
    /// it is opened. No server is involved.
    /// </summary>
    public class DemoDatabase
    {
        private const string DemoResourceName = "WELTANEX.Mobile.Application.Resources.demo.json";

        private readonly IDatabaseSetupService _databaseSetupService;
        private readonly IUserProfileRepository _userProfileRepository;
        private readonly IContainerRepository _containerRepository;
        private readonly IDocumentSummaryRepository _documentRepository;

        public DemoDatabase(IDatabaseSetupService databaseSetupService,
            IUserProfileRepository userProfileRepository,
            IContainerRepository containerRepository,
            IDocumentSummaryRepository documentRepository)
        {
            _databaseSetupService = databaseSetupService;
            _userProfileRepository = userProfileRepository;
            _containerRepository = containerRepository;
            _documentRepository = documentRepository;
        }

        /// <summary>
        /// Makes the demo user's database the current one and returns the demo user.
        /// </summary>
        public async Task<UserProfileModel> OpenAsync()
        {
            JObject demo;
            using (var stream = typeof(DemoDatabase).Assembly.GetManifestResourceStream(DemoResourceName))
            using (var reader = new StreamReader(stream))
            {
                demo = JObject.Parse(reader.ReadToEnd());
            }
            var user = demo["User"].ToObject<UserProfileModel>();

            _databaseSetupService.SetCurrentDatabaseUserId(user.UserID);
            var profile = await _userProfileRepository.GetByUserIdAsync(user.UserID);
            if (profile != null) return profile;

            foreach (var container in demo["Containers"].ToObject<List<ContainerModel>>())
            {
                await _containerRepository.InsertOrUpdateAsync(container);
            }
            foreach (var document in demo["Documents"].ToObject<List<DocumentSummaryModel>>())
            {
                await _documentRepository.InsertOrUpdateAsync(document);
            }
            await _userProfileRepository.SaveAsync(user);
            return user;
        }
    }
}
