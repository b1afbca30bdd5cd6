using System;
using System.Diagnostics;
using System.Net.Http;
using System.Windows.Input;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Resources;
using Obratra.Mobile.Telemetry;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    /// <summary>
    /// Debug viewmodel (hidden pages that can be accessed by double clicking on the welcome page)
    /// </summary>
    public class DebugViewModel : PageViewModel
    {
        /// <summary>
        /// Throws an exception to crash the application so we can see the data flow in the HockeyApp logs 
        /// (crash event, crash J S O N, crash log)
        /// </summary>
        public ICommand HockeyAppCrashCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugViewModel"/> class (constructor)
        /// </summary>
        /// <param name="navigationService"></param>
        public DebugViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            // Hidden debug page only: running this command always throws.
            HockeyAppCrashCommand = new Command(SendCrashToHockeyApp);
        }

        /// <summary>
        /// Sends the crash to hockey application. Throws exception.
        /// </summary>
        private void SendCrashToHockeyApp()
        {
            // The event is tracked before the throw, so the telemetry call goes out before the
            // crash.
            Telemetry.TrackEvent("DebugViewModel", "SendCrashToHockeyApp", "Crash button", new System.Collections.Generic.Dictionary<string, string>() { { "Idiom", Device.Idiom.ToString() }, { "OS", Device.RuntimePlatform.ToString() } });

            throw new Exception("I just don't care!");
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("DebugViewModel: OnNavigatedFrom");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Debug.WriteLine("DebugViewModel: OnNavigatedTo");
        }
    }
}
