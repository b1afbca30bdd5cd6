// Stand-in for Prism.Services.IPageDialogService (Prism.Forms 7.x), written from the app's call DisplayActionSheetAsync.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>
    /// Shows dialogs through the application's MainPage, i.e. Xamarin.Forms' own Page.DisplayActionSheet, which the
    /// platform (or a host listening for Page.ActionSheetSignalName on MessagingCenter) answers.
    /// </summary>
    internal class PageDialogService : IPageDialogService
    {
        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return Application.Current.MainPage.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
        }
    }
}
