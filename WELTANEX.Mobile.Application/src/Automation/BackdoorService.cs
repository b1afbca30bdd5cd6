using Prism.Ioc;
using WELTANEX.Mobile.Application.Interfaces;
using CALVINO.DataAccess.Services;

namespace WELTANEX.Mobile.Application.Automation
{
    /*
     * This service will expose at least one method: Backdoor. It will accept a string that
     * signals what backdoor functionality is being requested.
     * 
     * Backdoor methods should only be included in Debug builds, so any "specifics" (like the
     * string action name, or where 'secrets' will live should be contained within Debug.
     */
    public class BackdoorService : IBackdoorService
    {
        private readonly IContainerProvider _container;

        public const string MethodName = "Backdoor";
        public const string ResetAppMethodKey = "ResetApp";

        public BackdoorService()
        {
            _container = Prism.PrismApplicationBase.Current.Container;
        }

        /// <summary>
        /// Logout is started without awaiting it, so settings may be reset while logout is still
        /// running.
        /// </summary>
        public void ResetApp()
        {
            var authenticationService = _container.Resolve<IAuthenticationService>();
            authenticationService.LogOutCurrentUserAsync();
            var appSettings = _container.Resolve<IAppSettingsService>();
            appSettings.Reset();
        }

        /// <summary>
        /// Unknown actions are ignored; the action string is always echoed back to the caller.
        /// </summary>
        public string Invoke(string action)
        {
            switch (action)
            {
                case ResetAppMethodKey:
                    ResetApp();
                    break;
            }
            return action;
        }
    }
}
