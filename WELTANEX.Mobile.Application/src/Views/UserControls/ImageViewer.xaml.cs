using System;
using System.IO;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Views.UserControls
{
    /// <summary>
    /// Represents the Documents Image Viewer. 
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewer : ContentView
    {
        /// <summary>
        /// Represents the full path to the Image on the device.
        /// </summary>
        public static readonly BindableProperty ImagePathProperty = BindableProperty.Create(nameof(ImagePath), typeof(string), typeof(ImageViewer), propertyChanged: OnImagePathPropertyChanged);

		/// <summary>
		/// Determines wehter the Image is in Local storage or not
		/// </summary>
		public static readonly BindableProperty IsLocalImageProperty = BindableProperty.Create(nameof(IsLocalImage), typeof(bool), typeof(ImageViewer), true); 

        /// <summary>
        /// Bound onto the editor's AutomationId in the constructor, so setting this changes the
        /// editor's id.
        /// </summary>
        public static readonly BindableProperty ViewerAutomationIdProperty = BindableProperty.Create(nameof(ViewerAutomationId), typeof(string), typeof(ImageViewer));

        /// <summary>
        /// Gets or sets the automation id of viewer.
        /// </summary>
        public string ViewerAutomationId
        {
            get { return (string)GetValue(ViewerAutomationIdProperty); }
            set
            {
                // Setting the same value again is ignored, so no change notification is raised.
                if (string.Equals(ViewerAutomationId, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(ViewerAutomationIdProperty, value);
                OnPropertyChanged(nameof(ViewerAutomationId));
            }
        }
        /// <summary>
        /// Gets or sets the full path to the Image on the device.
        /// </summary>
        /// <value>The image path.</value>
        public string ImagePath
        {
            get
            {
                return (string)GetValue(ImagePathProperty);
            }
            set
            {
                if (string.Equals(ImagePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(ImagePathProperty, value);
                OnPropertyChanged(nameof(ImagePath));
            }
        }

		/// <summary>
		/// Determines whether the Image is in local storage or not.
		/// </summary>
		/// <value><c>true</c> if the image is in local storage; otherwise, <c>false</c>.</value>
		public bool IsLocalImage
		{
			get
			{
				return (bool)GetValue(IsLocalImageProperty);
			}
			set
			{
				// Defaults to true, so paths are read as device files unless this is set to false.
				if (IsLocalImage == value)
				{
					return;
				}

				SetValue(IsLocalImageProperty, value);
				OnPropertyChanged(nameof(IsLocalImage));
			}
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ImageViewer"/> class.
		/// </summary>
		public ImageViewer()
        {
            InitializeComponent();
            imageEditor.IsVisible = true;
            imageEditor.ToolbarSettings.IsVisible = false;
            imageEditor.ToolbarSettings.ToolbarItems.Clear();
            imageEditor.PanningMode = Syncfusion.SfImageEditor.XForms.PanningMode.Default;
            imageEditor.EnableZooming = true;
            // Binds to this control rather than to the BindingContext, so the editor follows
            // ViewerAutomationId.
            imageEditor.SetBinding(AutomationIdProperty, new Binding(nameof(ViewerAutomationId), source: this));
        }

        /// <summary>
        /// sets imagepath to Sync image editor control
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        private static void OnImagePathPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {

            var control = bindable as ImageViewer;
            // A null or empty path leaves the current source in place.
            if (control != null && !string.IsNullOrEmpty(control.ImagePath))
            {
				// IsLocalImage is read at the moment the path changes, so it must be set before
				// ImagePath for a remote image.
				if (control.IsLocalImage)
				{
					// The file is copied into memory so the file handle closes at once, while the
					// stream factory can still return data later. The memory stream is not
					// disposed here.
					MemoryStream memoryStream = new MemoryStream();
					using (var fileStream = new FileStream(control.ImagePath, FileMode.Open, FileAccess.Read))
					{
						fileStream.CopyTo(memoryStream);
					}
					memoryStream.Position = 0;
					control.imageEditor.Source = ImageSource.FromStream(() => memoryStream);
				}
				else
				{
					// A path that is not an absolute URI throws UriFormatException.
					Uri uri = new Uri(control.ImagePath);
					control.imageEditor.Source = ImageSource.FromUri(uri);
				}
            }
        }

        /// <summary>
		///		Sets the image viewer editor to default on navigating back from new page
		/// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Clears the image whenever the parent changes, so returning from another page does
            // not show the previous image.
            imageEditor.Source = null;
        }
    }
}
