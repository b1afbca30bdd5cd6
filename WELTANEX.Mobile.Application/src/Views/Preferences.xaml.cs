using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Views
{
	public partial class Preferences : ContentPage
	{
		public Preferences()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
		}

		/// <summary>
		/// Title_s the on tapped.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		public void Title_OnTapped(object sender, System.EventArgs e)
		{
			// The cast assumes the main page is a MasterDetailPage; tapping the title opens its
			// menu.
			var mPage = (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage;
			mPage.IsPresented = true;
		}
    }
}
