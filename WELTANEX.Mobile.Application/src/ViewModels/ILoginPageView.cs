/*
 * Lets a view model reach the page's login web view through the ILoginView abstraction.
 */
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public interface ILoginPageView
    {
        ILoginView WebView { get; }
    }
}
