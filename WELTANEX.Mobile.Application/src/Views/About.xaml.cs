using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Views
{
    /// <summary>
    /// Version, help links and licences.
    /// </summary>
    public partial class About : ContentPage
    {
        public About()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        // Tab Header tap event: opens the side menu of the main page.
        public void Title_OnTapped(object sender, System.EventArgs e)
        {
            var mPage = (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage;
            mPage.IsPresented = true;
        }
    }
}
