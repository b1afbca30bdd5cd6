// Stand-in for Prism.Forms / Prism.Unity.Forms 7.x: PrismApplicationBase, PrismApplication and IPlatformInitializer,
// written from the app's calls (App.xaml root element, App(IPlatformInitializer), Container, PrismApplicationBase.Current).
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>
    /// Registrations a platform project adds before the app's own.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>
    /// A Xamarin.Forms application that, inside its constructor, creates the Unity container, registers Prism's own
    /// services, then the platform initializer's types, then the app's RegisterTypes, and finally calls OnInitialized.
    /// </summary>
    public abstract class PrismApplicationBase : Xamarin.Forms.Application
    {
        private readonly UnityContainerExtension _containerExtension;

        public new static PrismApplicationBase Current => (PrismApplicationBase)Xamarin.Forms.Application.Current;

        public IContainerProvider Container => _containerExtension;

        /// <summary>
        /// Navigation service of the application itself: relative names navigate from the current MainPage.
        /// </summary>
        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _containerExtension = new UnityContainerExtension(new UnityContainer());
            RegisterRequiredTypes(_containerExtension);
            platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            NavigationService = new PageNavigationService(_containerExtension, null);
            OnInitialized();
        }

        private static void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>((IContainerProvider)containerRegistry);
            containerRegistry.RegisterInstance<IContainerRegistry>(containerRegistry);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Unity
{
    /// <summary>
    /// The Unity flavour of <see cref="PrismApplicationBase"/> (App.xaml's root element).
    /// </summary>
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer) : base(initializer)
        {
        }
    }
}
