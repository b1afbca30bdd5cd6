// Stand-in for Syncfusion SfImageEditor for Xamarin.Forms (Syncfusion.SfImageEditor.XForms), written from the calls in
// Views/UserControls/ImageViewer.xaml(.cs): a view showing its Source in an Image.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class SfImageEditor : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SfImageEditor), null, propertyChanged: OnSourceChanged);

        private readonly Image _image = new Image();

        public SfImageEditor()
        {
            Content = _image;
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();

        public PanningMode PanningMode { get; set; }

        /// <summary>
        /// Whether the image can be pinched to zoom.
        /// </summary>
        public bool EnableZooming { get; set; }

        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfImageEditor)bindable)._image.Source = (ImageSource)newValue;
        }
    }

    public class ToolbarSettings
    {
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// The editing tools the toolbar offers.
        /// </summary>
        public ObservableCollection<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();
    }

    /// <summary>
    /// One editing tool of the toolbar.
    /// </summary>
    public class ToolbarItem
    {
    }

    public enum PanningMode
    {
        /// <summary>The image pans with one finger.</summary>
        Default
    }
}
