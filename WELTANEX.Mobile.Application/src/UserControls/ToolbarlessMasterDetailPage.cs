using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.UserControls
{
    /// <summary>
    /// Master-detail frame of the app. It shows no navigation toolbar of its own: each page hides
    /// its navigation bar and opens the menu from its own header.
    /// </summary>
    public class ToolbarlessMasterDetailPage : MasterDetailPage
    {
    }
}
