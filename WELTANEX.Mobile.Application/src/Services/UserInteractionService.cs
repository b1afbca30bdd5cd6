/*
 * Shows alerts and confirmation dialogs on the UI thread through the current main page, and keeps
 * a loading flag for other code to read.
 */
using System.Threading.Tasks;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Localization;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Alerts and dialogs are shown by the current main page. The loading indicator is kept as
    /// state (IsLoading) for the host to show.
    /// </summary>
    public class UserInteractionService : IUserInteractionService
    {
        public bool IsLoading { get; private set; }

        public Task<bool> DisplayAcceptCancelDialogAsync(string title, string message, string accept, string cancel)
        {
            // The returned task completes with the user's choice, true for accept, so callers on
            // any thread can await the answer.
            return Device.InvokeOnMainThreadAsync(() => Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, accept, cancel));
        }

        public void ShowAlert(string messageKey, string titleKey)
        {
            var message = AppResources.ResourceManager.GetString(messageKey, AppResources.Culture);
            var title = AppResources.ResourceManager.GetString(titleKey, AppResources.Culture);
            // Returns before the alert is shown or dismissed. A key missing from the resources
            // gives a null title or message.
            Device.BeginInvokeOnMainThread(async () => await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, AppResources.Ok));
        }

        public void ShowLoading()
        {
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
        }
    }
}
