/*
 * Xamarin.Forms page that builds its layout from its XAML markup when constructed and adds nothing
 * to the base appearing behavior.
 */
using WELTANEX.Mobile.Application.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Views
{
    public partial class FileWebView : ContentPage
    {
        public FileWebView()
        {
            // Creates the elements declared in XAML, so it must run before any code touches them.
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
