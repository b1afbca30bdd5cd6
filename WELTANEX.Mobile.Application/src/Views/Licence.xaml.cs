/*
 * Content page whose XAML is compiled at build time; it hides its navigation bar before
 * InitializeComponent loads the layout, like About and DocumentDetails.
 */
namespace WELTANEX.Mobile.Application.Views {
    using Xamarin.Forms;
    
    
    /// <summary>
    /// Licence
    /// </summary>
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Licence : global::Xamarin.Forms.ContentPage {
        
        public Licence() {
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
