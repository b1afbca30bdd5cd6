// Stand-in for Prism.Navigation (Prism.Forms 7.x): the navigation service every page gets, navigation parameters and the
// awareness interfaces, written from the app's calls (relative and deep-link names, query strings, modal or not, through
// MasterDetailPage details and NavigationPages, GoBackAsync with parameters).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        int Count { get; }

        /// <summary>
        /// The first value under the key, or null when there is none.
        /// </summary>
        object this[string key] { get; }

        /// <summary>
        /// False (and default) when the key is missing; otherwise the value, converted with Convert.ChangeType when it
        /// is not already a T (query-string values are text).
        /// </summary>
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>
        /// Reads a query string ("a=1&amp;b=two", with or without a leading '?'); values are unescaped strings.
        /// </summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                if (equals < 0)
                    Add(Uri.UnescapeDataString(pair), null);
                else
                    Add(Uri.UnescapeDataString(pair.Substring(0, equals)), Uri.UnescapeDataString(pair.Substring(equals + 1)));
            }
        }

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public int Count => _entries.Count;

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return _entries.Any(e => e.Key == key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries.Where(e => e.Key == key))
            {
                if (entry.Value == null)
                    value = default(T);
                else if (entry.Value is T typed)
                    value = typed;
                else
                    value = (T)Convert.ChangeType(entry.Value, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            value = default(T);
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    internal class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigatingAware
    {
        /// <summary>
        /// Called before the page is shown.
        /// </summary>
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware, INavigatingAware
    {
    }

    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(Uri uri);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    /// <summary>
    /// The navigation calls with the modal and animation choices.
    /// </summary>
    public interface IPlatformNavigationService : INavigationService
    {
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return ((IPlatformNavigationService)navigationService).NavigateAsync(PageNavigationService.ParseUri(name), parameters, useModalNavigation, animated);
        }

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return ((IPlatformNavigationService)navigationService).NavigateAsync(uri, parameters, useModalNavigation, animated);
        }

        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return ((IPlatformNavigationService)navigationService).GoBackAsync(parameters, useModalNavigation, animated);
        }
    }

    /// <summary>
    /// Navigation names registered by RegisterForNavigation, and the page types behind them.
    /// </summary>
    internal static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        public static void Register(string name, Type pageType)
        {
            lock (Pages) Pages[name] = pageType;
        }

        public static Type GetPageType(string name)
        {
            lock (Pages)
            {
                if (Pages.TryGetValue(name, out var pageType)) return pageType;
            }
            throw new InvalidOperationException($"No page is registered for navigation as '{name}'.");
        }
    }

    /// <summary>
    /// The navigation service of one page (or, with no page, of the application: relative names then start from
    /// MainPage). Every page it creates is built by the container and gets its view model, built by the container with
    /// a navigation service of that page. Failures are returned in the result, never thrown.
    /// </summary>
    internal class PageNavigationService : IPlatformNavigationService
    {
        private readonly UnityContainerExtension _container;
        private readonly Page _page;

        public PageNavigationService(UnityContainerExtension container, Page page)
        {
            _container = container;
            _page = page;
        }

        private static Page MainPage
        {
            get => Application.Current.MainPage;
            set => Application.Current.MainPage = value;
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null, null, true);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBackAsync(parameters, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri, null, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateAsync(uri, parameters, null, true);

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(ParseUri(name), null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(ParseUri(name), parameters, null, true);

        /// <summary>
        /// "/A/B" is absolute (it replaces MainPage); anything else is relative to this page.
        /// </summary>
        internal static Uri ParseUri(string name)
        {
            return name.StartsWith("/", StringComparison.Ordinal) ? new Uri("http://localhost" + name, UriKind.Absolute) : new Uri(name, UriKind.Relative);
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var page = _page ?? MainPage;
                var segmentParameters = GetSegmentParameters(null, parameters);
                var modal = UseModalGoBack(page, useModalNavigation);
                var target = GetGoBackTarget(page, modal);
                var navigationPage = page as NavigationPage ?? GetParentNavigationPage(page);
                var popped = modal ? await MainPage.Navigation.PopModalAsync(animated)
                    : navigationPage != null ? await navigationPage.PopAsync(animated) : await page.Navigation.PopAsync(animated);
                if (popped == null)
                    return new NavigationResult { Exception = new InvalidOperationException("There is no page to go back to.") };
                OnNavigatedFrom(page, segmentParameters);
                OnNavigatedTo(target, segmentParameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        public async Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var fullUri = uri.IsAbsoluteUri ? uri : new Uri(new Uri("http://localhost/"), uri);
                var segments = new Queue<string>(fullUri.PathAndQuery.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString));
                await ProcessNavigation(uri.IsAbsoluteUri ? null : _page ?? MainPage, segments, parameters, useModalNavigation, animated);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        /// <summary>
        /// Navigates from <paramref name="currentPage"/> to the next segment; the pages of the later segments are built
        /// into that page first (deepest first), then it is shown.
        /// </summary>
        private async Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (segments.Count == 0) return;
            var nextSegment = segments.Dequeue();

            if (currentPage == null)
            {
                // The root: the new page becomes MainPage.
                var root = CreatePageFromSegment(nextSegment);
                await ProcessNavigation(root, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(MainPage, nextSegment, root, parameters, () =>
                {
                    MainPage = root;
                    return Task.CompletedTask;
                });
            }
            else if (currentPage is FlyoutPage masterDetail)
            {
                await ProcessNavigationForMasterDetailPage(masterDetail, nextSegment, segments, parameters, useModalNavigation, animated);
            }
            else if (currentPage is NavigationPage navigationPage)
            {
                // A NavigationPage followed by a segment shows that page as its only page: the stack is cleared.
                var nextPage = CreatePageFromSegment(nextSegment);
                await ProcessNavigation(nextPage, segments, parameters, false, animated);
                var oldPages = navigationPage.Navigation.NavigationStack.ToList();
                await DoNavigateAction(navigationPage.CurrentPage, nextSegment, nextPage, parameters, async () =>
                {
                    await navigationPage.PushAsync(nextPage, animated);
                    foreach (var oldPage in oldPages)
                        navigationPage.Navigation.RemovePage(oldPage);
                });
            }
            else
            {
                var nextPage = CreatePageFromSegment(nextSegment);
                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, () => DoPush(currentPage, nextPage, useModalNavigation, animated));
            }
        }

        /// <summary>
        /// A MasterDetailPage shows the next segment as its Detail (a page of the same type, unless it is a
        /// NavigationPage, is kept and navigated to again) and closes its menu; a modal navigation is pushed over it.
        /// </summary>
        private async Task ProcessNavigationForMasterDetailPage(FlyoutPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var detail = currentPage.Detail;
            if (useModalNavigation == true)
            {
                var nextPage = CreatePageFromSegment(nextSegment);
                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, () => DoPush(currentPage, nextPage, true, animated));
                return;
            }

            if (detail != null && !(detail is NavigationPage) && detail.GetType() == PageNavigationRegistry.GetPageType(GetSegmentName(nextSegment)))
            {
                await ProcessNavigation(detail, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(null, nextSegment, detail, parameters, () =>
                {
                    currentPage.IsPresented = false;
                    return Task.CompletedTask;
                });
                return;
            }

            var newDetail = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(newDetail, segments, parameters, newDetail is NavigationPage ? false : true, animated);
            await DoNavigateAction(detail, nextSegment, newDetail, parameters, () =>
            {
                if (detail is NavigationPage oldNavigation)
                    OnNavigatedFrom(oldNavigation.CurrentPage, GetSegmentParameters(nextSegment, parameters));
                currentPage.IsPresented = false;
                currentPage.Detail = newDetail;
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Calls OnNavigatingTo, shows the page, then OnNavigatedFrom on the page left and OnNavigatedTo on the page shown,
        /// all with the segment's parameters (its query string plus the parameters passed).
        /// </summary>
        private static async Task DoNavigateAction(Page fromPage, string toSegment, Page toPage, INavigationParameters parameters, Func<Task> navigationAction)
        {
            var segmentParameters = GetSegmentParameters(toSegment, parameters);
            InvokeViewAndViewModelAction<INavigatingAware>(toPage, aware => aware.OnNavigatingTo(segmentParameters));
            await navigationAction();
            OnNavigatedFrom(fromPage, segmentParameters);
            OnNavigatedTo(toPage, segmentParameters);
        }

        /// <summary>
        /// Without an explicit choice, a page inside a NavigationPage pushes onto it and any other page pushes modally.
        /// </summary>
        private static Task DoPush(Page currentPage, Page page, bool? useModalNavigation, bool animated)
        {
            var modal = useModalNavigation ?? !(currentPage is NavigationPage || GetParentNavigationPage(currentPage) != null);
            if (modal)
                return MainPage.Navigation.PushModalAsync(page, animated);
            var navigationPage = currentPage as NavigationPage ?? GetParentNavigationPage(currentPage);
            return navigationPage != null ? navigationPage.PushAsync(page, animated) : currentPage.Navigation.PushAsync(page, animated);
        }

        /// <summary>
        /// Going back pops the NavigationPage the page is in, unless that page is its root and was itself shown modally,
        /// or the page is in no NavigationPage: then the top modal page is popped.
        /// </summary>
        private static bool UseModalGoBack(Page page, bool? useModalNavigation)
        {
            if (useModalNavigation.HasValue) return useModalNavigation.Value;
            var navigationPage = page as NavigationPage ?? GetParentNavigationPage(page);
            if (navigationPage == null) return true;
            return navigationPage.CurrentPage == navigationPage.RootPage && navigationPage.Parent is Application && MainPage != navigationPage;
        }

        /// <summary>
        /// The page shown once <paramref name="page"/> is popped (for a NavigationPage or a MasterDetailPage: the page it
        /// displays).
        /// </summary>
        private static Page GetGoBackTarget(Page page, bool modal)
        {
            Page target;
            if (modal)
            {
                var modalPage = page;
                while (modalPage.Parent is Page parent) modalPage = parent;
                var modalStack = MainPage.Navigation.ModalStack.ToList();
                var index = modalStack.IndexOf(modalPage);
                target = index > 0 ? modalStack[index - 1] : MainPage;
            }
            else
            {
                var stack = (page as NavigationPage ?? GetParentNavigationPage(page)).Navigation.NavigationStack.ToList();
                var index = stack.IndexOf(page is NavigationPage navigationPage ? navigationPage.CurrentPage : page);
                target = index > 0 ? stack[index - 1] : null;
            }
            while (true)
            {
                if (target is NavigationPage navigationPage)
                    target = navigationPage.CurrentPage;
                else if (target is FlyoutPage masterDetail)
                    target = masterDetail.Detail;
                else
                    return target;
            }
        }

        private static NavigationPage GetParentNavigationPage(Page page)
        {
            return page.Parent as NavigationPage;
        }

        private Page CreatePageFromSegment(string segment)
        {
            var page = (Page)_container.Resolve(PageNavigationRegistry.GetPageType(GetSegmentName(segment)));
            var viewModelType = ViewModelLocationProvider.GetViewModelType(page.GetType());
            if (viewModelType != null)
                page.BindingContext = _container.ResolveViewModel(viewModelType, new PageNavigationService(_container, page));
            return page;
        }

        private static string GetSegmentName(string segment)
        {
            var query = segment.IndexOf('?');
            return query < 0 ? segment : segment.Substring(0, query);
        }

        private static INavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters)
        {
            var query = segment?.IndexOf('?') ?? -1;
            var segmentParameters = query < 0 ? new NavigationParameters() : new NavigationParameters(segment.Substring(query + 1));
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                    segmentParameters.Add(parameter.Key, parameter.Value);
            }
            return segmentParameters;
        }

        private static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<INavigatedAware>(page, aware => aware.OnNavigatedFrom(parameters));
        }

        private static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<INavigatedAware>(page, aware => aware.OnNavigatedTo(parameters));
        }

        private static void InvokeViewAndViewModelAction<T>(Page page, Action<T> action) where T : class
        {
            if (page == null) return;
            if (page is T view) action(view);
            if (page.BindingContext is T viewModel) action(viewModel);
        }
    }
}
