/*
 * Code-behind for the main page. After loading its XAML it turns off the gesture that reveals the
 * side pane and, on Windows, collapses that pane to zero width.
 */
using Obratra.Mobile.Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Frame
{
	public partial class MainPage
	{
		public MainPage()
		{
			InitializeComponent();
			IsGestureEnabled = false;
            On<Xamarin.Forms.PlatformConfiguration.Windows>().SetCollapseStyle(Xamarin.Forms.PlatformConfiguration.WindowsSpecific.CollapseStyle.Partial);
            On<Xamarin.Forms.PlatformConfiguration.Windows>().CollapsedPaneWidth(0);
        }
	}
}
