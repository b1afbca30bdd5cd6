using System;
using WELTANEX.Mobile.Application.Resources;
using WELTANEX.Mobile.Application.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Views
{
    /// <summary>
    /// Select environment page
    /// </summary>
    public partial class WelcomeView : ContentPage
	{
		public WelcomeViewModel viewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="WelcomeView"/> class. Constructor
		/// </summary>
		public WelcomeView()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();

			//This is to make sure login button is disable on page load.
			if (btnLogin != null)
			{
				// The button only looks disabled at 0.3 opacity; the view model's IsEnabled
				// controls whether it acts.
				btnLogin.Opacity = 0.3;
				btnLogin.TextColor = Color.White;
			}

			// BindingContext may still be unset here; OnBindingContextChanged assigns viewModel
			// again once it is set.
			viewModel = BindingContext as WelcomeViewModel;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			viewModel = BindingContext as WelcomeViewModel;
		}

		#region """ Event Methods """

		/// <summary>
		/// Handles the ItemSelected event of the ListView control.
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event args instance</param>
		private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// A cleared selection leaves the button as it is, so it is never dimmed again here.
			if (e.SelectedItem != null)
			{
				btnLogin.Opacity = 1;
				viewModel.IsEnabled = true;
			}
		}
		public ViewCell lastCell;
		/// <summary>
		/// Viewcell tapped event.
		/// Setting a backgroudncolor for random cell click
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void ViewCell_Tapped(object sender, EventArgs e)
		{
			// Only one cell stays highlighted: the last tapped cell is reset to transparent before
			// the new one is coloured.
			if (lastCell != null)
				lastCell.View.BackgroundColor = Color.Transparent;
			var cell = (ViewCell)sender;
			if (cell.View != null)
			{
				cell.View.BackgroundColor = Colors.BrimetoPaleBlue;
				lastCell = cell;
			}
		}

		/// <summary>
		/// Enables the qa_ tapped.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void EnableQA_Tapped(object sender, EventArgs e)
		{
			// Full opacity only when an environment is selected and the view model is enabled;
			// otherwise back to 0.3.
			btnLogin.Opacity = (viewModel.SelectedEnvironment != null && viewModel.IsEnabled) ? 1 : 0.3;

		}

		#endregion
	}
}
