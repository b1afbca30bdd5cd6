using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.UserControls
{
    /// <summary>
    /// Label for wrapped text; App.xaml gives it its own font style.
    /// </summary>
    public class MultiLineLabel : Label
    {
    }
}
