/*
 * Declares user-facing UI helpers: an accept/cancel dialog whose task yields a bool, an alert
 * given by message and title keys, and a loading indicator shown and hidden by separate calls.
 */
using System.Threading.Tasks;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface IUserInteractionService
    {
        Task<bool> DisplayAcceptCancelDialogAsync(string title, string message, string accept, string cancel);
        void ShowAlert(string messageKey, string titleKey);
        void ShowLoading();
        void HideLoading();
    }
}
