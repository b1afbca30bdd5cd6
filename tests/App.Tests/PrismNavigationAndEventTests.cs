/*
 * Drives the app through Prism and its event aggregator on the host's UI thread. One test
 * navigates a deep link and follows the resulting pages, view models and the login command's modal
 * page. The other publishes CacheUpdatedEvent to a ChangeEnterpriseViewModel and records which
 * publications reload enterprises and on which thread. Fake<T>, a DispatchProxy, stands in for
 * service interfaces: its optional handler sees each called method and may answer it, and
 * otherwise the call gets a default. Every UI step goes through HostPlatform.Ui and is followed by
 * WaitForIdle, so queued asynchronous work has finished before the asserts run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using DeviceHost;
using Prism.Events;
using Prism.Navigation;
using WELTANEX.Mobile.Application;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Frame;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.ViewModels;
using WELTANEX.Mobile.Application.Views;
using Xunit;

namespace App.Tests
{
    public class PrismNavigationAndEventTests
    {
        /// <summary>
        /// The quiet period and the overall limit passed to every WaitForIdle call.
        /// </summary>
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(200), Timeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// The app with its own registrations, whose navigation service a test can drive.
        /// </summary>
        sealed class TestApp : WELTANEX.Mobile.Application.App
        {
            public TestApp() : base(new DesktopInitializer())
            {
            }

            /// <summary>
            /// Exposes Prism's protected NavigationService so the test can navigate the app from
            /// outside.
            /// </summary>
            public Task<INavigationResult> NavigateAsync(string path) => NavigationService.NavigateAsync(path);
        }

        [Fact]
        public async Task DeepLinkWithQueryBuildsTheAppPagesAndHandsWelcomeItsParameters()
        {
            HostPlatform.Install();
            // The app is constructed on the UI thread, and its start-up work is left to settle
            // before any navigation.
            var app = HostPlatform.Ui.Invoke(() => new TestApp());
            HostPlatform.Ui.WaitForIdle(Quiet, Timeout);

            // InvokeAsync yields a task wrapping the task that NavigateAsync returns, so it is
            // awaited twice: once for the call on the UI thread and once for the navigation
            // itself. The absolute path makes MainPage the main page with RootNavigation as its
            // detail, and pushes WelcomeView with BackToLogin=true as a parameter.
            var result = await await HostPlatform.Ui.InvokeAsync(() => app.NavigateAsync("/MainPage/RootNavigation/WelcomeView?BackToLogin=true"));

            // On failure, the navigation's exception text becomes the assertion message.
            Assert.True(result.Success, result.Exception?.ToString());
            var main = Assert.IsType<MainPage>(app.MainPage);
            Assert.IsType<MainPageViewModel>(main.BindingContext);
            var root = Assert.IsType<RootNavigation>(main.Detail);
            // WelcomeView must be the only page on the navigation page's stack.
            var welcome = Assert.IsType<WelcomeView>(Assert.Single(root.Navigation.NavigationStack));
            var viewModel = Assert.IsType<WelcomeViewModel>(welcome.BindingContext);
            // BackToLogin=true from the query string makes the login button open Login modally instead of the
            // document tree.
            HostPlatform.Ui.Invoke(() =>
            {
                viewModel.SelectedEnvironment = viewModel.Environments.First();
                viewModel.LoginCommand.Execute(null);
            });
            HostPlatform.Ui.WaitForIdle(Quiet, Timeout);
            // The modal stack lives on the main page's Navigation and is read on the UI thread.
            // Meanwhile the navigation page must still show the welcome view underneath.
            Assert.IsType<LoginViewModel>(HostPlatform.Ui.Invoke(() => main.Navigation.ModalStack.Last().BindingContext));
            Assert.Same(welcome, root.CurrentPage);
        }

        [Fact]
        public void CacheUpdateReloadsEnterprisesOnTheUiThreadOnlyForTheEnterpriseParent()
        {
            HostPlatform.Install();
            var enterpriseParentId = Guid.NewGuid();
            var loadsOnUiThread = new List<bool>();
            // The handler answers the EnterpriseParentId getter with the chosen id. For each
            // GetEnterprisesAsync call it records whether the call ran on the UI thread and
            // returns one container. Every other call gets null, which Fake turns into a default.
            var containers = Fake<IContainerService>.Create(call =>
            {
                if (call.Name == "get_EnterpriseParentId") return enterpriseParentId;
                if (call.Name != nameof(IContainerService.GetEnterprisesAsync)) return null;
                loadsOnUiThread.Add(HostPlatform.Ui.IsCurrent);
                return Task.FromResult<IEnumerable<ContainerModel>>(new[] { new ContainerModel { Name = "Enterprise" } });
            });
            // The view model is built directly with fakes and a real EventAggregator, so that
            // events published below reach its subscription.
            var viewModel = new ChangeEnterpriseViewModel(Fake<IPlatformNavigationService>.Create(), containers)
            {
                EventAggregator = new EventAggregator(),
                AuthenticationService = Fake<IAuthenticationService>.Create()
            };
            // OnNavigatedTo is called on the UI thread, as a page navigation would call it, and
            // its work is allowed to settle.
            HostPlatform.Ui.Invoke(() => viewModel.OnNavigatedTo(new NavigationParameters()));
            HostPlatform.Ui.WaitForIdle(Quiet, Timeout);

            // Published from the test thread with an id that is not the enterprise parent, so no
            // reload may follow.
            viewModel.EventAggregator.GetEvent<CacheUpdatedEvent>().Publish(Guid.NewGuid());
            HostPlatform.Ui.WaitForIdle(Quiet, Timeout);
            // Empty here means neither OnNavigatedTo nor the unrelated publish called
            // GetEnterprisesAsync.
            Assert.Empty(loadsOnUiThread);

            viewModel.EventAggregator.GetEvent<CacheUpdatedEvent>().Publish(enterpriseParentId);
            HostPlatform.Ui.WaitForIdle(Quiet, Timeout);
            // The matching id must cause exactly one load, and that load must run on the UI thread
            // even though the event was published from the test thread.
            Assert.Equal(new[] { true }, loadsOnUiThread);
            // Items then holds the single container the fake returned.
            Assert.Equal("Enterprise", Assert.Single(viewModel.Items).Name);
        }
    }

    /// <summary>
    /// Test helper: an implementation of <typeparamref name="T"/> whose calls go to a handler; a null answer gives the
    /// return type's default (a completed task for tasks).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        /// <summary>
        /// Optional. When it is null, every call gets a default answer.
        /// </summary>
        Func<MethodInfo, object> _handler;

        /// <summary>
        /// DispatchProxy.Create builds a proxy type deriving from Fake&lt;T&gt; and implementing T.
        /// The result is typed as T, so it is cast through object to reach the handler field.
        /// </summary>
        public static T Create(Func<MethodInfo, object> handler = null)
        {
            var fake = Create<T, Fake<T>>();
            ((Fake<T>)(object)fake)._handler = handler;
            return fake;
        }

        /// <summary>
        /// Every interface call lands here. The handler sees only the method, not the arguments. A
        /// non-null answer is returned as it is, so it must match the return type. For example, a
        /// null answer for a Task&lt;int&gt; method becomes Task.FromResult(0).
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var answer = _handler?.Invoke(targetMethod);
            if (answer != null) return answer;
            var type = targetMethod.ReturnType;
            if (type == typeof(Task)) return Task.CompletedTask;
            // For Task<X>, Task.FromResult<X> is made by reflection and called with X's default
            // value. A Task<IEnumerable<ContainerModel>> method therefore gets a completed task
            // whose result is null.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()).Invoke(null, new[] { Default(type.GetGenericArguments()[0]) });
            return Default(type);
        }

        /// <summary>
        /// Value types get a zeroed instance, and reference types get null. Void is excluded
        /// because typeof(void) counts as a value type, yet Activator cannot create it.
        /// </summary>
        static object Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
