using System;
using System.Linq;
using Syncfusion.SfPdfViewer.XForms;
using WELTANEX.Mobile.Application.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Syncfusion.SfPdfViewer.XForms.SfPdfViewer;

namespace WELTANEX.Mobile.Application.Views
{
    /// <summary>
    /// Pdf view
    /// </summary>
    public partial class PdfView : ContentPage
	{
		private PdfViewViewModel viewModel;

		public PdfView()
		{
			InitializeComponent();
			if (pdfViewerControl != null)
			{
				// The built-in toolbar is turned off, so closing the viewer goes through
				// ClosePdfViewer_Clicked.
				pdfViewerControl.Toolbar.Enabled = false;
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			viewModel = BindingContext as WELTANEX.Mobile.Application.ViewModels.PdfViewViewModel;

			if (viewModel != null)
			{
				// The handler is detached only in ClosePdfViewer_Clicked, so each binding context
				// change without a close adds another subscription.
				viewModel.DocumentReady += ViewModelOnDocumentReady;
			}
		}

		/// <summary>
		///  Handles the DocumentReady event of the ViewModel control.
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event args instance</param>
		public void ViewModelOnDocumentReady(object sender, EventArgs e)
		{
			// The using block disposes the view model's stream once LoadDocument returns.
			using (var documentStream = viewModel.DocumentStream)
			{
				// load document from the view model's stream
				pdfViewerControl.LoadDocument(documentStream);
			}
		}

		protected override void OnSizeAllocated(double _width, double _height)
		{
			base.OnSizeAllocated(_width, _height);
			// The viewer is sized to the whole page on every size change, including rotation.
			pdfViewerControl.HeightRequest = _height;
			pdfViewerControl.WidthRequest = _width;
		}

        /// <summary>
        /// Makes navigation transitions to ShellPage
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event Args</param>
        protected void ClosePdfViewer_Clicked(object sender, EventArgs e)
        {
            if (viewModel != null)
            {
                // Unsubscribe before going back, so a late DocumentReady does not load into a page
                // that is leaving.
                viewModel.DocumentReady -= ViewModelOnDocumentReady;
                viewModel.GoBackCommand.Execute(null);
            }

            // Any exception from disposing the input stream or unloading is swallowed, so closing
            // always completes.
            try
            {
                pdfViewerControl.InputFileStream.Dispose();
                pdfViewerControl.Unload();
            }
            catch
            {
            }
        }
    }
}
