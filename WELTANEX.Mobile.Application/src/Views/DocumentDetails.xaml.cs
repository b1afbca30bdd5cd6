using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Views
{
    /// <summary>
    /// Details and workflows of one document, shown modally from the document tree.
    /// </summary>
    public partial class DocumentDetails : ContentPage
    {
        public DocumentDetails()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
