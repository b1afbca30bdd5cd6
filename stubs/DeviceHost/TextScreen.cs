// Stand-in for the device's screen (the Android renderers of the pages): shows the current page as text, with a
// number for each thing on it that can be read, tapped, held, typed into or toggled, and keeps the pages on screen
// told with Appearing and Disappearing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;

namespace DeviceHost
{
    /// <summary>
    /// A numbered line on screen and what the user can do with it.
    /// </summary>
    public sealed class ScreenItem
    {
        public int Number { get; set; }

        public string Text { get; set; }

        public Action Tap { get; set; }

        /// <summary>
        /// Reaches the recognizers that want the given number of taps.
        /// </summary>
        public Action<int> MultiTap { get; set; }

        public Action Hold { get; set; }

        public Action<string> Type { get; set; }
    }

    public sealed class ScreenSnapshot
    {
        public string Text { get; set; }

        public List<ScreenItem> Items { get; set; }

        public Page Page { get; set; }
    }

    /// <summary>
    /// All members run on the UI thread.
    /// </summary>
    public static class TextScreen
    {
        static readonly List<Page> Shown = new List<Page>();
        static readonly ConditionalWeakTable<object, Dictionary<GridColumn, View>> GridCells = new ConditionalWeakTable<object, Dictionary<GridColumn, View>>();

        static Page MainPage => Application.Current?.MainPage;

        /// <summary>
        /// The page at the root of what is on screen: the top modal page, else the application's MainPage.
        /// </summary>
        public static Page RootPage
        {
            get
            {
                var main = MainPage;
                if (main == null)
                    return null;
                var modals = main.Navigation.ModalStack;
                return modals.Count > 0 ? modals[modals.Count - 1] : main;
            }
        }

        /// <summary>
        /// The page the user looks at: the open menu, else the detail's (or navigation page's) current page.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                var page = RootPage;
                while (true)
                {
                    switch (page)
                    {
                        case FlyoutPage flyout:
                            page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                            break;
                        case NavigationPage navigation:
                            page = navigation.CurrentPage;
                            break;
                        case TabbedPage tabbed:
                            page = tabbed.CurrentPage;
                            break;
                        default:
                            return page;
                    }
                }
            }
        }

        public static FlyoutPage Flyout
        {
            get
            {
                for (Element page = CurrentPage; page != null; page = page.Parent)
                {
                    if (page is FlyoutPage flyout)
                        return flyout;
                }
                return RootPage as FlyoutPage;
            }
        }

        static void Chain(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    Chain(flyout.Flyout, pages);
                    Chain(flyout.Detail, pages);
                    break;
                case NavigationPage navigation:
                    Chain(navigation.CurrentPage, pages);
                    break;
                case TabbedPage tabbed:
                    Chain(tabbed.CurrentPage, pages);
                    break;
            }
        }

        /// <summary>
        /// Sends Disappearing to pages that left the screen and Appearing to those that came on it, as their
        /// renderers do; true when anything changed.
        /// </summary>
        public static bool UpdateAppearing()
        {
            var now = new List<Page>();
            Chain(RootPage, now);
            var gone = Shown.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !Shown.Contains(p)).ToList();
            Shown.Clear();
            Shown.AddRange(now);
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in come)
            {
                // A page with a renderer is platform-enabled: only then does it send its dialogs.
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
            return gone.Count > 0 || come.Count > 0;
        }

        /// <summary>
        /// The web views on screen, each attached to the loader (which loads a source not loaded yet).
        /// </summary>
        public static void AttachWebViews()
        {
            var pages = new List<Page>();
            Chain(RootPage, pages);
            foreach (var page in pages)
            {
                // A hidden web view still has its renderer, and loads.
                foreach (var web in Descendants(page, true).OfType<WebView>())
                    WebViewLoader.Attach(web);
            }
        }

        static IEnumerable<Element> Descendants(Element element, bool hidden = false)
        {
            if (!hidden && element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            if (element is Page && !(element is ContentPage))
                yield break;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var descendant in Descendants(child, hidden))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Finds the grids and lists on the current page.
        /// </summary>
        public static IEnumerable<T> OnCurrentPage<T>() where T : Element
        {
            var page = CurrentPage;
            return page == null ? Enumerable.Empty<T>() : Descendants(page).OfType<T>();
        }

        /// <summary>
        /// The screen as text; <paramref name="loading"/> shows the app's loading indicator over the page.
        /// </summary>
        public static ScreenSnapshot Render(bool loading = false)
        {
            var writer = new Writer();
            var page = CurrentPage;
            if (page == null)
            {
                writer.Line("(no page)");
            }
            else
            {
                var title = string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ";
                writer.Line("=== " + title + "[" + page.GetType().Name + "] ===");
                if (loading)
                    writer.Line("(loading)");
                if (page.IsBusy)
                    writer.Line("(busy)");
                foreach (var item in page.ToolbarItems)
                {
                    var tool = item;
                    writer.Item("toolbar: " + tool.Text + (tool.IsEnabled ? "" : " (disabled)"), tap: () =>
                    {
                        if (tool.IsEnabled)
                            ((IMenuItemController)tool).Activate();
                    });
                }
                foreach (var child in ((IElementController)page).LogicalChildren.ToList())
                    writer.Walk(child, false);
            }

            var dialog = Dialogs.Current;
            if (dialog != null)
            {
                writer.Line("--- " + dialog.Heading + " ---");
                for (var i = 0; i < dialog.Choices.Count; i++)
                    writer.Line("  choose " + (i + 1) + ": " + dialog.Choices[i]);
            }
            return new ScreenSnapshot { Text = writer.Text.ToString(), Items = writer.Items, Page = page };
        }

        sealed class Writer
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<ScreenItem> Items = new List<ScreenItem>();

            public void Line(string text)
            {
                Text.AppendLine(text);
            }

            public void Item(string text, Action tap = null, Action hold = null, Action<string> type = null, Action<int> multiTap = null)
            {
                var item = new ScreenItem { Number = Items.Count + 1, Text = text, Tap = tap, Hold = hold, Type = type, MultiTap = multiTap };
                Items.Add(item);
                Text.Append('[').Append(item.Number).Append("] ").AppendLine(text);
            }

            /// <summary>
            /// Lists <paramref name="element"/> and what it holds. Inside a tappable view or a row, plain labels are
            /// part of that line and not listed again.
            /// </summary>
            public void Walk(Element element, bool inLine)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    return;
                var view = element as View;
                var tappable = view != null && HasTap(view);
                switch (element)
                {
                    // Unlike the Android WebView, which draws the page and lets the user follow
                    // its links, this lists the page only as plain text lines with no numbered
                    // item, so nothing on the page can be tapped or typed into.
                    case WebView web:
                        WebViewLoader.Attach(web);
                        var content = WebViewLoader.Content(web);
                        Line("web page: " + (content.Url ?? "(nothing loaded)"));
                        foreach (var line in content.Text.Split('\n').Where(l => l.Length > 0))
                            Line("  | " + line);
                        return;
                    case ListView list:
                        WalkList(list);
                        return;
                    case SfDataGrid grid:
                        WalkGrid(grid);
                        return;
                    case SfPdfViewer pdf:
                        // Syncfusion's PDF viewer shows the document's pages and lets the user
                        // scroll them; this stub lists only the document's size in bytes and
                        // offers nothing to tap.
                        Line("pdf viewer: " + (pdf.LoadedDocument == null ? "(no document)" : "document of " + pdf.LoadedDocument.Length + " bytes"));
                        return;
                    case SfImageEditor imageEditor:
                        // Syncfusion's image editor shows the picture with its editing tools; this
                        // stub lists only the image's name, so no editing can be done.
                        Line("image viewer: " + (imageEditor.Source == null ? "(no image)" : ImageName(imageEditor.Source)));
                        return;
                    case Button button:
                        Item("button: " + button.Text + Disabled(button), tap: () =>
                        {
                            if (button.IsEnabled)
                                ((IButtonController)button).SendClicked();
                        });
                        return;
                    case ImageButton imageButton:
                        Item("image button: " + ImageName(imageButton.Source) + Disabled(imageButton), tap: () =>
                        {
                            if (imageButton.IsEnabled)
                                ((IButtonController)imageButton).SendClicked();
                        });
                        return;
                    case SearchBar search:
                        Item("search: " + InputText(search.Text, search.Placeholder, false) + Disabled(search),
                            type: text => search.Text = text);
                        return;
                    case Entry entry:
                        // Typing here sets the whole Text at once, replacing what was there, and
                        // never raises Completed, which the Android entry raises when the user
                        // presses its return key.
                        Item("entry: " + InputText(entry.Text, entry.Placeholder, entry.IsPassword) + Disabled(entry),
                            type: text => entry.Text = text);
                        return;
                    case Editor editor:
                        Item("editor: " + InputText(editor.Text, editor.Placeholder, false) + Disabled(editor),
                            type: text => editor.Text = text);
                        return;
                    case Switch toggle:
                        Item("switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle), tap: () =>
                        {
                            if (toggle.IsEnabled)
                                toggle.IsToggled = !toggle.IsToggled;
                        });
                        return;
                    case CheckBox check:
                        Item("check box: " + (check.IsChecked ? "checked" : "unchecked") + Disabled(check), tap: () =>
                        {
                            if (check.IsEnabled)
                                check.IsChecked = !check.IsChecked;
                        });
                        return;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning)
                            Line("(busy)");
                        return;
                    case Label label:
                        var text = LabelText(label);
                        if (tappable)
                            Item("label: " + text + " (tap)", tap: () => SendTapped(label, 1), multiTap: taps => SendTapped(label, taps));
                        else if (!inLine && !string.IsNullOrWhiteSpace(text))
                            Item("label: " + text);
                        return;
                    case Image image:
                        if (tappable)
                            Item("image: " + ImageName(image.Source) + " (tap)", tap: () => SendTapped(image, 1), multiTap: taps => SendTapped(image, taps));
                        return;
                }
                if (tappable)
                {
                    var summary = string.Join(" | ", Texts(view));
                    Item("tap: " + (summary.Length > 0 ? summary : view.GetType().Name), tap: () => SendTapped(view, 1), multiTap: taps => SendTapped(view, taps));
                    inLine = true;
                }
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Walk(child, inLine);
            }

            void WalkList(ListView list)
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                if (list.IsRefreshing)
                    Line("(refreshing)");
                if (list.Header is View header)
                    Walk(header, false);
                if (cells.Count == 0)
                    Line("(empty list)");
                for (var i = 0; i < cells.Count; i++)
                {
                    var index = i;
                    var cell = cells[i];
                    var selected = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext) ? " *" : "";
                    var text = "row: " + CellText(cell) + selected + (cell.IsEnabled ? "" : " (disabled)");
                    var content = (cell as ViewCell)?.View;
                    if (content != null && content.IsVisible && HasTap(content))
                    {
                        // The row's content takes the tap itself, so the list never sees it.
                        Item(text, tap: () => SendTapped(content, 1), multiTap: taps => SendTapped(content, taps));
                        foreach (var child in ((IElementController)content).LogicalChildren.ToList())
                            Walk(child, true);
                        continue;
                    }
                    Item(text, tap: () =>
                    {
                        if (cell.IsEnabled)
                            list.NotifyRowTapped(index, cell);
                    });
                    if (content != null)
                        Walk(content, true);
                }
                if (list.Footer is View footer)
                    Walk(footer, false);
            }

            void WalkGrid(SfDataGrid grid)
            {
                if (grid.IsBusy)
                    Line("(busy)");
                var rows = grid.View?.Records ?? new List<object>();
                if (rows.Count == 0)
                    Line("(empty grid)");
                foreach (var row in rows)
                {
                    var record = row;
                    var cells = grid.Columns.Select(column => GridCell(grid, column, record)).ToList();
                    var text = string.Join(" | ", cells.Select(c => c.Text).Where(t => !string.IsNullOrWhiteSpace(t)));
                    if (text.Length == 0)
                        text = record?.ToString();
                    var selected = grid.SelectedItem != null && Equals(grid.SelectedItem, record) ? " *" : "";
                    Item("grid row: " + text + selected, tap: () => grid.TapRow(record), hold: () => grid.LongPressRow(record));
                    foreach (var cell in cells.Where(c => c.View != null))
                        Walk(cell.View, true);
                }
            }

            static (string Text, View View) GridCell(SfDataGrid grid, GridColumn column, object row)
            {
                if (column is GridTemplateColumn template && template.CellTemplate != null && row != null)
                {
                    var views = GridCells.GetOrCreateValue(row);
                    if (!views.TryGetValue(column, out var view))
                    {
                        var dataTemplate = template.CellTemplate is DataTemplateSelector selector ? selector.SelectTemplate(row, grid) : template.CellTemplate;
                        var content = dataTemplate.CreateContent();
                        view = content as View ?? (content as ViewCell)?.View;
                        if (view != null)
                        {
                            view.Parent = grid;
                            view.BindingContext = row;
                        }
                        views[column] = view;
                    }
                    return (view == null ? "" : string.Join(" ", Texts(view)), view);
                }
                return (Property(row, column.MappingName), null);
            }

            static string Property(object row, string path)
            {
                object value = row;
                foreach (var name in (path ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                    value = value?.GetType().GetProperty(name)?.GetValue(value);
                return string.IsNullOrEmpty(path) ? "" : value?.ToString() ?? "";
            }

            static bool HasTap(View view)
            {
                return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            }

            static string CellText(Cell cell)
            {
                switch (cell)
                {
                    case SwitchCell switchCell:
                        return switchCell.Text + ": " + (switchCell.On ? "on" : "off");
                    case EntryCell entryCell:
                        return entryCell.Label + ": " + entryCell.Text;
                    case TextCell textCell:
                        return textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " - " + textCell.Detail);
                    case ViewCell viewCell:
                        if (viewCell.View == null)
                            return viewCell.BindingContext?.ToString();
                        var text = string.Join(" | ", Texts(viewCell.View));
                        return text.Length > 0 ? text : "(blank)";
                    default:
                        return cell.BindingContext?.ToString();
                }
            }

            /// <summary>
            /// The texts a view shows (labels, buttons, inputs), in order.
            /// </summary>
            static IEnumerable<string> Texts(Element element)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    yield break;
                string text = null;
                switch (element)
                {
                    case Label label:
                        text = LabelText(label);
                        break;
                    case Button button:
                        text = button.Text;
                        break;
                    case Entry entry:
                        text = entry.IsPassword ? "***" : entry.Text;
                        break;
                    case SearchBar search:
                        text = search.Text;
                        break;
                }
                if (!string.IsNullOrWhiteSpace(text))
                    yield return text.Trim();
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                {
                    foreach (var childText in Texts(child))
                        yield return childText;
                }
            }

            static string LabelText(Label label)
            {
                var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                return (text ?? "").Replace("\r", "").Replace("\n", " ");
            }

            static string InputText(string text, string placeholder, bool password)
            {
                if (string.IsNullOrEmpty(text))
                    return "(" + placeholder + ")";
                return password ? new string('*', text.Length) : text;
            }

            static string ImageName(ImageSource source)
            {
                switch (source)
                {
                    case FileImageSource file:
                        return file.File;
                    case UriImageSource uri:
                        var name = uri.Uri?.OriginalString ?? "";
                        if (!name.StartsWith("resource://", StringComparison.Ordinal))
                            return name;
                        // An embedded resource's name ends in "file.ext".
                        var parts = name.Split('.');
                        return parts.Length < 2 ? name : parts[parts.Length - 2] + "." + parts[parts.Length - 1];
                    case StreamImageSource _:
                        return "(image from a stream)";
                    case null:
                        return "(no image)";
                    default:
                        return source.GetType().Name;
                }
            }

            static string Disabled(VisualElement element)
            {
                return element.IsEnabled ? "" : " (disabled)";
            }

            /// <summary>
            /// Raises the tap recognizers that want <paramref name="taps"/> taps (one tap also reaches those that
            /// say 0).
            /// </summary>
            static void SendTapped(View view, int taps)
            {
                foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => Math.Max(1, r.NumberOfTapsRequired) == taps).ToList())
                    recognizer.SendTapped(view);
            }
        }
    }
}
