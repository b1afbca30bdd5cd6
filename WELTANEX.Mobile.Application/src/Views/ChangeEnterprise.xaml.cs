using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Views
{
    /// <summary>
    /// Lists the enterprises to choose from.
    /// </summary>
    public partial class ChangeEnterprise : ContentPage
    {
        public ChangeEnterprise()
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
