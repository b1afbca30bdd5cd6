/*
 * Extends the OIDC browser abstraction with the redirect address to watch for and a page-loaded
 * event.
 */
using IdentityModel.OidcClient.Browser;
using System;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface ILoginView : IBrowser
    {
        event EventHandler<WebNavigatedEventArgs> OnLoaded;

        string RedirectUrl { get; set; }
    }
}
