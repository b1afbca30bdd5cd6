using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Frame
{
    /// <summary>
    /// By definition, the root navigation can never change
    /// </summary>
    public partial class RootNavigation : NavigationPage
    {
        public RootNavigation(Page rootPage) : base(rootPage)
        {
            // Loads the markup look after the base constructor has already pushed the root page.
            InitializeComponent();
        }
    }
}
