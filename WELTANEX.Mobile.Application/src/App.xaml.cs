/*
 * Sets up the app's dependency container and first screen. RegisterTypes maps page names,
 * settings, the core context, per-user databases, data, sign-in and app services and the document
 * cache, pairing a singleton registration of a concrete class with plain interface mappings to it
 * wherever one object must serve several interfaces. OnInitialized then starts the sync service's
 * request listener and navigates either to the welcome screen or to the kept location, resolving
 * its services from the registrations made here.
 */
using Obratra.Mobile.Common.ReceivedFiles;
using Obratra.Mobile.DocumentCache;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using CALVINO.Core;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Repositories;
using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Automation;
using WELTANEX.Mobile.Application.Frame;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Models;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.ViewModels;
using WELTANEX.Mobile.Application.Views;

namespace WELTANEX.Mobile.Application
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The body stays empty because the base constructor already runs RegisterTypes and
        /// OnInitialized, so code placed here would run only after the first navigation has
        /// started.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// A file handed to the app by the platform.
        /// </summary>
        public IncomingFile IncomingFile { get; set; }

        /// <summary>
        /// Runs inside the base constructor, after RegisterTypes. The app carries on at the last
        /// location kept under MainPage/RootNavigation; it starts at the welcome screen when an
        /// environment must be chosen first or no location is kept (as after a log out).
        /// </summary>
        protected override async void OnInitialized()
        {
            // Loads the App.xaml resources before any page is created, so the pages navigated to
            // below can use them.
            InitializeComponent();

            // ISyncService is a singleton, so this listener belongs to the same instance whose
            // queued requests AuthenticationService clears on log out.
            Container.Resolve<ISyncService>().StartRequestStackListener();

            var lastNavigationUri = Container.Resolve<ICommonSettings>().LastNavigationUri;
            // An environment still to be chosen wins even over a kept location, and an empty kept
            // location counts as none.
            if (Container.Resolve<IEnvironmentService>().EnvironmentSelectionNeeded() || string.IsNullOrEmpty(lastNavigationUri))
            {
                await NavigationService.NavigateAsync("MainPage/RootNavigation/WelcomeView");
            }
            else
            {
                // For a kept location of "DocumentTree" this navigates to
                // "MainPage/RootNavigation/DocumentTree", which resolves only because a page is
                // registered under that name.
                await NavigationService.NavigateAsync("MainPage/RootNavigation/" + lastNavigationUri);
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Pages, under the names the app navigates to
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<RootNavigation>();
            containerRegistry.RegisterForNavigation<WelcomeView>();
            containerRegistry.RegisterForNavigation<Login>();
            containerRegistry.RegisterForNavigation<Licence>();
            // DocumentTreePhone is registered under the name "DocumentTree", so navigation paths
            // use that name and not the class name.
            containerRegistry.RegisterForNavigation<DocumentTreePhone, DocumentTreeViewModel>("DocumentTree");
            containerRegistry.RegisterForNavigation<ChangeEnterprise>();
            containerRegistry.RegisterForNavigation<Favourites>();
            // The view model is given explicitly because its name does not follow the Preferences
            // view's name.
            containerRegistry.RegisterForNavigation<Preferences, SettingsViewModel>();
            containerRegistry.RegisterForNavigation<About>();
            containerRegistry.RegisterForNavigation<DebugView>();
            containerRegistry.RegisterForNavigation<DocumentDetails>();
            containerRegistry.RegisterForNavigation<PdfView, PdfViewViewModel>();
            containerRegistry.RegisterForNavigation<FileWebView, FileWebViewViewModel>();

            // Settings: one instance behind its three interfaces
            containerRegistry.RegisterSingleton<IAppSettingsService, AppSettingsService>();
            containerRegistry.RegisterSingleton<CommonSettings>();
            // These mappings are plain registrations; they share one object only because
            // CommonSettings itself is registered as a singleton.
            containerRegistry.Register<ICommonSettings, CommonSettings>();
            containerRegistry.Register<IEnvironmentSettings, CommonSettings>();
            containerRegistry.Register<IDemoSettings, CommonSettings>();

            // Core: the API service is the core context's own
            var coreContext = new CoreContext();
            // The core context is built here, during registration, and every resolve of
            // ICoreContext returns this one object.
            containerRegistry.RegisterInstance<ICoreContext>(coreContext);
            containerRegistry.RegisterInstance<IAPIService>(coreContext.Services.APIService);

            // Databases: one per user
            containerRegistry.RegisterSingleton<IDatabaseSetupService, DatabaseSetupService>();
            containerRegistry.Register<ISqliteMigrator, SqliteMigrator>();
            // A singleton, so the repositories, created anew on each resolve, all work through one
            // provider.
            containerRegistry.RegisterSingleton<ISqliteProvider, CurrentUserSqliteProvider>();
            containerRegistry.Register<IContainerRepository, ContainerRepository>();
            containerRegistry.Register<IDocumentSummaryRepository, DocumentSummaryRepository>();
            containerRegistry.Register<IAttachmentSummaryRepository, AttachmentSummaryRepository>();
            containerRegistry.Register<IFavouriteRepository, FavouriteRepository>();
            containerRegistry.Register<IUserProfileRepository, UserProfileRepository>();

            // Data services
            containerRegistry.Register<IContainerDataService, ContainerDataService>();
            containerRegistry.Register<IDocumentDataService, DocumentDataService>();
            containerRegistry.Register<IUserProfileService, UserProfileService>();

            // Environments and sign-in
            containerRegistry.RegisterSingleton<EnvironmentService>();
            containerRegistry.Register<IEnvironmentService, EnvironmentService>();
            containerRegistry.RegisterSingleton<IdentityClientFactoryWrapper>();
            containerRegistry.Register<IIdentityModelClientFactory, IdentityClientFactoryWrapper>();
            containerRegistry.Register<IWeltanexIdentityClientService, WeltanexIdentityClientService>();
            // A singleton, so the current user it holds is the same for every service that
            // resolves it.
            containerRegistry.RegisterSingleton<ICurrentUserService, CurrentUserService>();
            // AuthenticationService calls SetCurrentDatabaseUserId on the singleton
            // IDatabaseSetupService before the facade reads or saves a signed-in user's profile.
            containerRegistry.Register<IUserProfileFacade, UserProfileFacade>();
            containerRegistry.Register<IAuthenticationService, AuthenticationService>();
            containerRegistry.Register<IDemoModeService, DemoModeService>();

            // App services
            containerRegistry.RegisterSingleton<ISyncService, SyncService>();
            containerRegistry.Register<IContainerService, ContainerService>();
            containerRegistry.RegisterSingleton<IUserInteractionService, UserInteractionService>();
            containerRegistry.Register<IMasterNavigationService, MasterNavigationService>();
            containerRegistry.Register<ILocalFileService, LocalFileService>();
            containerRegistry.Register<IBackdoorService, BackdoorService>();

            // Documents: one cache behind both its interfaces
            containerRegistry.RegisterInstance(new DocumentCacheOptions());
            // The delegate tells the cache whether the device is offline, how to fetch a
            // document's content and which folder holds the files.
            containerRegistry.Register<IDocumentCacheDelegate<WeltanexDocument>, WeltanexDocumentCacheDelegate>();
            containerRegistry.RegisterSingleton<WeltanexDocumentCache>();
            containerRegistry.Register<IWeltanexDocumentCache, WeltanexDocumentCache>();
            // Maps to the singleton registered above, so callers of either interface share one
            // cache object and its state.
            containerRegistry.Register<IDocumentCache<WeltanexDocument>, WeltanexDocumentCache>();
            containerRegistry.Register<INativeViewerFileHelper, NativeViewerFileHelper>();
            // The platform's own list wins when it registered one.
            if (!containerRegistry.IsRegistered<ISupportedFileExtensions>())
            {
                containerRegistry.Register<ISupportedFileExtensions, DefaultSupportedFileExtensions>();
            }
        }
    }
}
