// Stand-in for Prism.Ioc (Prism 7.x) over Unity 5.11: IContainerProvider/IContainerRegistry, their generic extensions and
// RegisterForNavigation, written from the app's calls.
using System;
using Prism.Mvvm;
using Prism.Navigation;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);

        bool IsRegistered(Type type);
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry containerRegistry, TInterface instance)
        {
            return containerRegistry.RegisterInstance(typeof(TInterface), instance);
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom
        {
            return containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.RegisterSingleton(typeof(T), typeof(T));
        }

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom
        {
            return containerRegistry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry Register<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.Register(typeof(T), typeof(T));
        }

        public static bool IsRegistered<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.IsRegistered(typeof(T));
        }

        /// <summary>
        /// Makes the page navigable under <paramref name="name"/> (its type name by default); its view model is found by
        /// the naming convention.
        /// </summary>
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
        {
            PageNavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView));
            return containerRegistry;
        }

        /// <summary>
        /// Makes the page navigable under <paramref name="name"/> with <typeparamref name="TViewModel"/> as its view model.
        /// </summary>
        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            return containerRegistry.RegisterForNavigation<TView>(name);
        }
    }

    /// <summary>
    /// The one container of the application: registry and provider over a Unity container.
    /// </summary>
    internal sealed class UnityContainerExtension : IContainerProvider, IContainerRegistry
    {
        private readonly IUnityContainer _container;

        public UnityContainerExtension(IUnityContainer container)
        {
            _container = container;
        }

        public object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        /// <summary>
        /// Builds a page's view model, handing it (in constructor parameters and [Dependency] properties) the page's own
        /// navigation service.
        /// </summary>
        public object ResolveViewModel(Type viewModelType, INavigationService navigationService)
        {
            return _container.Resolve(viewModelType, new DependencyOverride(typeof(INavigationService), navigationService));
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            _container.RegisterType(from, to, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            _container.RegisterType(from, to);
            return this;
        }

        public bool IsRegistered(Type type)
        {
            return _container.IsRegistered(type);
        }
    }
}
