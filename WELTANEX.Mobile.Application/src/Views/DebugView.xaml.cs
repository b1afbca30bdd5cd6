using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Views
{
    /// <summary>
    /// Debug tools, reached from the welcome screen once QA is unlocked.
    /// </summary>
    public partial class DebugView : ContentPage
    {
        public DebugView()
        {
            InitializeComponent();
        }
    }
}
