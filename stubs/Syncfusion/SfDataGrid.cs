// Stand-in for Syncfusion SfDataGrid for Xamarin.Forms (Syncfusion.SfDataGrid.XForms and Syncfusion.Data), written from
// the calls in Views/DocumentTreePhone.xaml.cs. With no renderer, a host plays the user through TapRow, LongPressRow and
// PullToRefresh and reads the rows shown from View.Records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Syncfusion.Data;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SfDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfDataGrid), null);

        public static readonly BindableProperty AllowPullToRefreshProperty =
            BindableProperty.Create(nameof(AllowPullToRefresh), typeof(bool), typeof(SfDataGrid), false);

        public static readonly BindableProperty PullToRefreshCommandProperty =
            BindableProperty.Create(nameof(PullToRefreshCommand), typeof(ICommand), typeof(SfDataGrid), null);

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfDataGrid), false);

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Setting it from code raises no SelectionChanged; only a tap does.
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool AllowPullToRefresh
        {
            get => (bool)GetValue(AllowPullToRefreshProperty);
            set => SetValue(AllowPullToRefreshProperty, value);
        }

        public ICommand PullToRefreshCommand
        {
            get => (ICommand)GetValue(PullToRefreshCommandProperty);
            set => SetValue(PullToRefreshCommandProperty, value);
        }

        /// <summary>
        /// Shows the busy indicator.
        /// </summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        /// <summary>
        /// The sort applied to View.Records, first description first.
        /// </summary>
        public ObservableCollection<SortColumnDescription> SortColumnDescriptions { get; } = new ObservableCollection<SortColumnDescription>();

        /// <summary>
        /// The rows over ItemsSource, after the filter and the sort; null until ItemsSource is set.
        /// </summary>
        public CollectionViewAdv View { get; private set; }

        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<GridLongPressedEventArgs> GridLongPressed;

        /// <summary>
        /// Raised once, when the grid first has a View over its items.
        /// </summary>
        public event EventHandler<GridLoadedEventArgs> GridLoaded;

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (SfDataGrid)bindable;
            var firstView = grid.View == null;
            grid.View?.Detach();
            grid.View = newValue is IEnumerable items ? new CollectionViewAdv(items, grid.SortColumnDescriptions) : null;
            if (firstView && grid.View != null)
                grid.GridLoaded?.Invoke(grid, new GridLoadedEventArgs());
        }

        /// <summary>
        /// A user's tap on a row: the row becomes SelectedItem and SelectionChanged is raised.
        /// </summary>
        public void TapRow(object rowData)
        {
            var previous = SelectedItem;
            SelectedItem = rowData;
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs(
                new List<object> { rowData }, previous == null ? new List<object>() : new List<object> { previous }));
        }

        /// <summary>
        /// A user's long press on a row.
        /// </summary>
        public void LongPressRow(object rowData)
        {
            GridLongPressed?.Invoke(this, new GridLongPressedEventArgs(rowData));
        }

        /// <summary>
        /// A user's pull on the grid: runs PullToRefreshCommand when pulling is allowed.
        /// </summary>
        public void PullToRefresh()
        {
            if (AllowPullToRefresh && PullToRefreshCommand != null && PullToRefreshCommand.CanExecute(null))
                PullToRefreshCommand.Execute(null);
        }
    }

    public abstract class GridColumn : BindableObject
    {
        public static readonly BindableProperty MappingNameProperty =
            BindableProperty.Create(nameof(MappingName), typeof(string), typeof(GridColumn), null);

        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(GridColumn), null);

        public static readonly BindableProperty LineBreakModeProperty =
            BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(GridColumn), LineBreakMode.NoWrap);

        /// <summary>
        /// The row property the column shows.
        /// </summary>
        public string MappingName
        {
            get => (string)GetValue(MappingNameProperty);
            set => SetValue(MappingNameProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
        }
    }

    /// <summary>
    /// Shows the mapped property as text.
    /// </summary>
    public class GridTextColumn : GridColumn
    {
    }

    /// <summary>
    /// Shows each row through CellTemplate, whose BindingContext is the row.
    /// </summary>
    public class GridTemplateColumn : GridColumn
    {
        public static readonly BindableProperty CellTemplateProperty =
            BindableProperty.Create(nameof(CellTemplate), typeof(DataTemplate), typeof(GridTemplateColumn), null);

        public DataTemplate CellTemplate
        {
            get => (DataTemplate)GetValue(CellTemplateProperty);
            set => SetValue(CellTemplateProperty, value);
        }
    }

    public class SortColumnDescription
    {
        public string ColumnName { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public GridSelectionChangedEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }
    }

    public class GridLongPressedEventArgs : EventArgs
    {
        public GridLongPressedEventArgs(object rowData)
        {
            RowData = rowData;
        }

        public object RowData { get; }
    }

    public class GridLoadedEventArgs : EventArgs
    {
    }
}

namespace Syncfusion.Data
{
    public enum LiveDataUpdateMode
    {
        /// <summary>Added and removed items show; a change inside an item does not filter or sort it again.</summary>
        Default,
        /// <summary>A change inside an item also filters and sorts again.</summary>
        AllowDataShaping
    }

    /// <summary>
    /// The grid's rows: the source items that pass Filter, in the order of the sort descriptions. Follows changes of the
    /// source collection.
    /// </summary>
    public class CollectionViewAdv
    {
        private readonly IEnumerable _source;
        private readonly ObservableCollection<SfDataGrid.XForms.SortColumnDescription> _sortDescriptions;
        private readonly List<INotifyPropertyChanged> _watchedItems = new List<INotifyPropertyChanged>();
        private LiveDataUpdateMode _liveDataUpdateMode;

        internal CollectionViewAdv(IEnumerable source, ObservableCollection<SfDataGrid.XForms.SortColumnDescription> sortDescriptions)
        {
            _source = source;
            _sortDescriptions = sortDescriptions;
            if (_source is INotifyCollectionChanged changing)
                changing.CollectionChanged += OnChanged;
            _sortDescriptions.CollectionChanged += OnChanged;
            Refresh();
        }

        /// <summary>
        /// Applied by RefreshFilter (and by every later refresh).
        /// </summary>
        public Predicate<object> Filter { get; set; }

        public LiveDataUpdateMode LiveDataUpdateMode
        {
            get => _liveDataUpdateMode;
            set
            {
                _liveDataUpdateMode = value;
                Refresh();
            }
        }

        public IReadOnlyList<object> Records { get; private set; }

        public void RefreshFilter()
        {
            Refresh();
        }

        internal void Detach()
        {
            if (_source is INotifyCollectionChanged changing)
                changing.CollectionChanged -= OnChanged;
            _sortDescriptions.CollectionChanged -= OnChanged;
            Watch(Enumerable.Empty<object>());
        }

        private void OnChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Watch(IEnumerable<object> items)
        {
            foreach (var item in _watchedItems)
                item.PropertyChanged -= OnChanged;
            _watchedItems.Clear();
            _watchedItems.AddRange(items.OfType<INotifyPropertyChanged>());
            foreach (var item in _watchedItems)
                item.PropertyChanged += OnChanged;
        }

        private void Refresh()
        {
            var items = _source.Cast<object>().ToList();
            Watch(_liveDataUpdateMode == LiveDataUpdateMode.AllowDataShaping ? items : Enumerable.Empty<object>());
            var rows = Filter == null ? items : items.Where(item => Filter(item));
            IOrderedEnumerable<object> sorted = null;
            foreach (var description in _sortDescriptions)
            {
                Func<object, object> key = item => item?.GetType().GetProperty(description.ColumnName)?.GetValue(item);
                var descending = description.SortDirection == ListSortDirection.Descending;
                sorted = sorted == null
                    ? (descending ? rows.OrderByDescending(key) : rows.OrderBy(key))
                    : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
            }
            Records = (sorted ?? rows).ToList();
        }
    }
}
