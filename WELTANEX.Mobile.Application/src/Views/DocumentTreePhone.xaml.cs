using System;
using System.Threading.Tasks;
using Syncfusion.SfDataGrid.XForms;
using WELTANEX.Mobile.Application.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentTreePhone : ContentPage
    {
        /// <summary>
        /// Reassigned whenever the binding context changes, so it may be null before a view model
        /// is bound; most handlers check for null first.
        /// </summary>
        private DocumentTreeViewModel viewModel;
        /// <summary>
        /// Last allocated size; used to skip the ContainerName and breadcrumb work when
        /// OnSizeAllocated repeats the same size.
        /// </summary>
        private double width;
        private double height;
        /// <summary>
        /// Up to three extra scroll attempts after the first, so at most four scroll tasks and
        /// about one second of waiting.
        /// </summary>
        private const int MAX_SCROLL_RETRIES = 3;

        public DocumentTreePhone()
        {

            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            Style style = (Style)Resources["GridColumnStyle"];

            // Copies each setter of the GridColumnStyle resource onto every column in code, so the
            // columns share one style definition.
            foreach (GridColumn col in ChildrenList.Columns)
            {
                foreach (Setter setter in style.Setters)
                {
                    col.SetValue(setter.Property, setter.Value);
                }
                //set line breakmode for grid rows
                col.LineBreakMode = LineBreakMode.TailTruncation;
            }
            // The binding context may not be set yet at this point; OnBindingContextChanged
            // assigns viewModel again once it is.
            viewModel = BindingContext as DocumentTreeViewModel;

        }

        #region public method
        /// <summary>
        /// called when page binding is changed and sets commmands for SFDatagrid
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.viewModel = BindingContext as DocumentTreeViewModel;
            if (viewModel != null)
            {
                viewModel.ShowSearch = false;
                viewModel.filterTextChanged = OnFilterChanged;

                // Subscribed on every binding change but removed only in OnDisappearing, so
                // rebinding without disappearing adds the handler again.
                viewModel.BreadcrumbsChanged += OnViewModelBreadcrumbsChanged;

                //handle both PullToRefresh here
                ChildrenList.AllowPullToRefresh = !viewModel.IsOffline;
                ChildrenList.PullToRefreshCommand = new Command(ExecutePullToRefreshCommand);
            }
        }

        private async void ExecutePullToRefreshCommand()
        {
            // Clearing the sort first keeps refreshed rows in their incoming order rather than
            // re-sorted by a stale column.
            ChildrenList.SortColumnDescriptions.Clear();
            // Only iOS shows the busy indicator during a refresh; on other platforms IsBusy stays
            // false.
            ChildrenList.IsBusy = Device.RuntimePlatform.Equals("iOS");
            if (!viewModel.IsOffline)
            {
                await this.viewModel.ExecutePullToRefresh();
                ChildrenList.IsBusy = false;
            }
            else
            {
                // When offline nothing loads, so the busy flag set above is cleared straight away.
                ChildrenList.IsBusy = false;
            }
        }

        private async void OnViewModelBreadcrumbsChanged(object sender, EventArgs eventArgs)
        {
            // Breadcrumbs stay hidden while they lay out and scroll, so the jump to the end is not
            // visible.
            BreadcrumbItemsControl.Opacity = 0;
            // Waits for a layout pass so the breadcrumb and scroll view widths are current before
            // they are compared.
            await Task.Delay(400);
            if (BreadcrumbItemsControl.Width > BreadcrumbScrollView.Width)
            {
                // There is no way to detect when breadcrumbs are finished rendering on Android.
                // Fall back to trying to scroll to the end repeatedly.
                await ScrollToEndOfBreadcrumbsAsync();
            }

            BreadcrumbItemsControl.Opacity = 1;
        }

        private async Task ScrollToEndOfBreadcrumbsAsync()
        {
            int retryAttempts = 0;
            // Fire an initial scroll task.
            Task scrollTask = CreateBreadcrumbScrollTask();

            // Basically, we're waiting for the scroll task to finish,
            // with a fallback timeout in case the scroll task throws an exception,
            // or just doesn't reach the end.
            while (await Task.WhenAny(scrollTask, Task.Delay(250)) != scrollTask)
            {
                if (retryAttempts < MAX_SCROLL_RETRIES)
                {
                    retryAttempts++;
                    scrollTask = CreateBreadcrumbScrollTask();
                }
                else
                {
                    break;
                }
            }

        }

        private Task CreateBreadcrumbScrollTask()
        {
            return BreadcrumbScrollView.ScrollToAsync(BreadcrumbItemsControl, ScrollToPosition.End, true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Added again when the page comes back, as OnDisappearing removed it.
            if (viewModel != null)
            {
                viewModel.BreadcrumbsChanged -= OnViewModelBreadcrumbsChanged;
                viewModel.BreadcrumbsChanged += OnViewModelBreadcrumbsChanged;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var viewModel = BindingContext as DocumentTreeViewModel;
            if (viewModel != null)
            {
                viewModel.BreadcrumbsChanged -= OnViewModelBreadcrumbsChanged;
            }
        }

        /// <summary>
        /// Call when page is rearrange for orientation changing.
        /// </summary>
        /// <param name="_width">Width of screen.</param>
        /// <param name="_height">Height of screen.</param>
        protected override async void OnSizeAllocated(double _width, double _height)
        {
            try
            {
                base.OnSizeAllocated(_width, _height);
                if (viewModel != null)
                    viewModel.isOrientatedLandscape = (_width > _height);

                // Only a real size change recalculates the name and scrolls the breadcrumbs,
                // because this method can be called many times with the same size.
                if (width != _width || height != _height)
                {
                    width = _width;
                    height = _height;
                    if (viewModel != null)
                    {
                        if (viewModel.ContainerName != null && Device.Idiom == TargetIdiom.Phone)
                        {
                            //Recalculate ContainerName to make sure it fits in the allocated space.
                            viewModel.ContainerName = viewModel.GetContainerName();
                        }
                    }

                    await CreateBreadcrumbScrollTask();
                }

                // On iOS phones the 20-unit top padding in portrait moves content below the status
                // bar; landscape gets none.
                if (Device.RuntimePlatform.Equals("iOS") && Device.Idiom == TargetIdiom.Phone &&
                    (this.Content.Width != _width || this.Content.Height != _height))
                {
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        if (_width > _height)
                        {
                            this.Padding = new Thickness(0, 0, 0, 0);
                        }
                        else
                        {
                            this.Padding = new Thickness(0, 20, 0, 0);
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Called when child is tapped
        /// </summary>
        private void ChildrenList_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            // Setting SelectedItem to null below fires this handler again; the null check stops
            // that second call from running the tap command.
            if (viewModel != null && e.AddedItems.Count > 0 && ChildrenList.SelectedItem != null)
            {
                viewModel.ChildTappedCommand.Execute(e.AddedItems[0]);
                ChildrenList.SelectedItem = null;
            }
        }

        /// <summary>
        /// Called when longpress is tapped
        /// </summary>
        private void Datagrid_GridLongPressed(object sender, GridLongPressedEventArgs e)
        {
            if (viewModel != null && e.RowData != null)
            {
                // Highlights the long-pressed row while its action runs.
                ChildrenList.SelectedItem = e.RowData;
                viewModel.ChildLongPressedCommand.Execute(e.RowData);
            }
        }

        //Event will be raised when filter text is set.
        private void OnFilterChanged()
        {
            if (ChildrenList.View != null)
            {
                // The filter predicate is applied and refreshed on every text change; before the
                // grid view exists, nothing happens.
                ChildrenList.View.Filter = viewModel.FilterRecords;
                ChildrenList.View.RefreshFilter();
            }
        }
        //Filter text changed event
        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            // A null search text is turned into an empty string so the filter never gets null.
            if (e.NewTextValue == null)
                viewModel.FilterText = "";
            else
                viewModel.FilterText = e.NewTextValue;
        }

        //Called when Back button is touched
        private void BackButton_Tapped(object sender, EventArgs e)
        {
            viewModel.ShowSearch = false;
            ContentSearchBar.Text = string.Empty;
        }

        //Called when Search button is touched
        private void SearchButton_Tapped(object sender, EventArgs e)
        {
            viewModel.ShowSearch = true;
            ContentSearchBar.Focus();
        }

        //Called when grid is loaded
        private void ChildrenList_GridLoaded(object sender, GridLoadedEventArgs e)
        {
            this.ChildrenList.View.LiveDataUpdateMode = Syncfusion.Data.LiveDataUpdateMode.AllowDataShaping;
        }

        //support back btn function
        protected override bool OnBackButtonPressed()
        {
            // Always returns true, so the back press goes only to the view model's BackCommand and
            // the page does not pop by itself.
            base.OnBackButtonPressed();
            viewModel.BackCommand.Execute(null);
            return true;
        }

        //called when hide search is touched
        private void HideSearch_Tapped(object sender, EventArgs e)
        {
            viewModel.ShowSearch = false;
        }
        #endregion
    }
}
