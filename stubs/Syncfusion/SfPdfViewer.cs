// Stand-in for Syncfusion SfPdfViewer for Xamarin.Forms (Syncfusion.SfPdfViewer.XForms), written from the calls in
// Views/PdfView.xaml.cs. Loading reads the document into the viewer's own copy (LoadedDocument), as the caller may
// dispose its stream once LoadDocument returns.
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null, propertyChanged: OnInputFileStreamChanged);

        /// <summary>
        /// Setting a stream loads it.
        /// </summary>
        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        public ToolbarSettings Toolbar { get; } = new ToolbarSettings();

        /// <summary>
        /// The bytes of the document shown, or null when none is loaded.
        /// </summary>
        public MemoryStream LoadedDocument { get; private set; }

        private static void OnInputFileStreamChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is Stream stream)
                ((SfPdfViewer)bindable).LoadDocument(stream);
        }

        /// <summary>
        /// Shows the document read from the stream's current position to its end.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            var document = new MemoryStream();
            stream.CopyTo(document);
            document.Position = 0;
            LoadedDocument = document;
        }

        public void Unload()
        {
            LoadedDocument = null;
        }
    }

    public class ToolbarSettings
    {
        /// <summary>
        /// Whether the viewer shows its own toolbar.
        /// </summary>
        public bool Enabled { get; set; } = true;
    }
}
