using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LanleTia.Controls.LabelBrowser.Events;
using LanleTia.Library.Helpers;

namespace LanleTia.Controls.LabelBrowser
{
    /// <summary>
    /// Shows label documents, folders and libraries as thumbnails or tiles, filtered by
    /// SearchString and ordered by Sorter. A click (or double click) on an item raises
    /// ItemClicked; each item shown is once announced by ItemRequested so its owner can load its
    /// preview.
    /// </summary>
    public partial class LabelBrowser : UserControl
    {
        /// <summary>
        /// Key of the tool tip DataTemplate in an item's CustomToolTipResourceDictionary.
        /// </summary>
        public const string ToolTipTemplateKey = "BrowserItemToolTipTemplate";

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(LabelBrowser), new FrameworkPropertyMetadata(150.0));

        public static readonly DependencyProperty TileViewColumnsProperty = DependencyProperty.Register(
            "TileViewColumns", typeof(int), typeof(LabelBrowser), new FrameworkPropertyMetadata(1));

        private ObservableCollection<IBrowserItem> m_items = new ObservableCollection<IBrowserItem>();
        private ListCollectionView m_view;
        /// <summary>
        /// Items already announced through ItemRequested. An item leaves this set when it is
        /// removed from Items, so adding it again announces it again.
        /// </summary>
        private HashSet<IBrowserItem> m_requestedItems = new HashSet<IBrowserItem>();
        private string m_searchString = string.Empty;
        private string m_errorText = string.Empty;
        private bool m_showExtension = true;
        /// <summary>
        /// Not running until the first reported click, so the first click is never dropped.
        /// </summary>
        private Stopwatch m_sinceLastClick = new Stopwatch();

        public event EventHandler<BrowserItemClickedEventArgs> ItemClicked;

        public event EventHandler<BrowserItemRequestedEventArgs> ItemRequested;

        public LabelBrowser()
        {
            InitializeComponent();
            // The list shows this view rather than m_items, so filter and order apply without
            // touching the collection.
            m_view = new ListCollectionView(m_items);
            m_view.Filter = MatchesSearch;
            _listBox.ItemsSource = m_view;
            // Only removals are tracked here. Additions are announced at the next RefreshBrowser.
            m_items.CollectionChanged += Items_CollectionChanged;
            // Empty, so a search with no match shows no message until the owner sets one.
            NoSearchItemsFoundString = string.Empty;
        }

        /// <summary>
        /// Adding here neither announces the item nor applies ShowExtension; RefreshBrowser does
        /// both.
        /// </summary>
        public IList<IBrowserItem> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// The size of a thumbnail or tile, for the item templates to bind to.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public int TileViewColumns
        {
            get { return (int)GetValue(TileViewColumnsProperty); }
            set { SetValue(TileViewColumnsProperty, value); }
        }

        /// <summary>
        /// Clicks that come sooner than this after the last reported click are ignored.
        /// </summary>
        public int ClickWaitMilliseconds { get; set; }

        /// <summary>
        /// True reports a single click; false waits for a double click.
        /// </summary>
        public bool SingleClickToPrint { get; set; }

        public string NoSearchItemsFoundString { get; set; }

        /// <summary>
        /// Shows only the items whose name holds this text (case ignored); empty shows all.
        /// </summary>
        public string SearchString
        {
            get { return m_searchString; }
            set
            {
                // Null becomes empty, which lets every item through the filter.
                m_searchString = value ?? string.Empty;
                // Refreshed before UpdateErrorText, which reads m_view.IsEmpty.
                m_view.Refresh();
                UpdateErrorText();
            }
        }

        /// <summary>
        /// A message shown in place of the items (e.g. an empty folder).
        /// </summary>
        public string ErrorText
        {
            get { return m_errorText; }
            set
            {
                m_errorText = value ?? string.Empty;
                UpdateErrorText();
            }
        }

        public IComparer Sorter
        {
            get { return m_view.CustomSort; }
            set
            {
                m_view.CustomSort = value;
                // With no comparer, any sort descriptions are dropped as well, leaving the items
                // in collection order.
                if (value == null)
                {
                    m_view.SortDescriptions.Clear();
                }
            }
        }

        public bool ShowExtension
        {
            get { return m_showExtension; }
            set
            {
                m_showExtension = value;
                // Filter and sorters read Name, not DisplayName, so the view needs no refresh
                // here.
                foreach (IBrowserItem item in m_items)
                {
                    ApplyShowExtension(item);
                }
            }
        }

        public bool ShowBrowserItems
        {
            // Hidden, not Collapsed, so the list keeps its space in the layout.
            set { _listBox.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public double BrowserListBoxScrollBarVerticalOffset
        {
            get
            {
                // Before the template is applied there is no scroll viewer, and 0 is returned.
                ScrollViewer scrollViewer = _listBox.FindVisualChild<ScrollViewer>();
                return (scrollViewer == null) ? 0 : scrollViewer.VerticalOffset;
            }
            set
            {
                // Layout runs first, so the scroll viewer exists and its extent covers new items
                // before scrolling.
                _listBox.UpdateLayout();
                ScrollViewer scrollViewer = _listBox.FindVisualChild<ScrollViewer>();
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToVerticalOffset(value);
                }
            }
        }

        public void Clear()
        {
            m_items.Clear();
            // Clear raises a Reset with no OldItems, so Items_CollectionChanged cannot empty the
            // requested set; it is emptied here.
            m_requestedItems.Clear();
        }

        /// <summary>
        /// Re-applies filter, order and the item settings, and announces items not yet requested.
        /// </summary>
        public void RefreshBrowser()
        {
            // Order matters: item settings first, then the filter, then the message (which reads
            // IsEmpty), then the announcements.
            foreach (IBrowserItem item in m_items)
            {
                ApplyShowExtension(item);
            }
            m_view.Refresh();
            UpdateErrorText();
            // All of m_items is walked, so items hidden by the filter are announced too.
            RequestNewItems();
        }

        private bool MatchesSearch(object item)
        {
            if (string.IsNullOrEmpty(m_searchString))
            {
                return true;
            }

            IBrowserItem browserItem = item as IBrowserItem;
            // Matches anywhere in the name: "lab" finds "MyLabel.lbl". While a search is set,
            // items without a name never match.
            return browserItem != null && browserItem.Name != null
                && browserItem.Name.IndexOf(m_searchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private void UpdateErrorText()
        {
            string text = m_errorText;
            // The no-match text appears only when there is no ErrorText, a search is set and
            // nothing passes the filter.
            if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(m_searchString) && m_view.IsEmpty)
            {
                text = NoSearchItemsFoundString;
            }
            _errorText.Text = text;
            _errorText.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ApplyShowExtension(IBrowserItem item)
        {
            DocumentBrowserItem document = item as DocumentBrowserItem;
            // Set only on a change, because each assignment raises two property changes.
            if (document != null && document.ShowExtension != m_showExtension)
            {
                document.ShowExtension = m_showExtension;
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset brings no OldItems; Clear covers that case.
            if (e.OldItems != null)
            {
                foreach (IBrowserItem item in e.OldItems)
                {
                    m_requestedItems.Remove(item);
                }
            }
        }

        private void RequestNewItems()
        {
            // Collected first, so handlers that change Items do not break the walk over m_items.
            List<IBrowserItem> newItems = new List<IBrowserItem>();
            foreach (IBrowserItem item in m_items)
            {
                // Null items are never announced. Add returning false skips items already
                // announced.
                if (item != null && m_requestedItems.Add(item))
                {
                    newItems.Add(item);
                }
            }

            if (ItemRequested != null)
            {
                foreach (IBrowserItem item in newItems)
                {
                    ItemRequested(this, new BrowserItemRequestedEventArgs(item));
                }
            }
        }

        private IBrowserItem ItemFromSource(object originalSource)
        {
            DependencyObject source = originalSource as DependencyObject;
            if (source == null)
            {
                return null;
            }
            // Clicks outside an item, such as on the scroll bar or empty space, find no container
            // and report nothing.
            ListBoxItem container = source.GetParentDependencyObject<ListBoxItem>();
            return (container == null) ? null : container.DataContext as IBrowserItem;
        }

        private void RaiseItemClicked(IBrowserItem item)
        {
            if (item == null)
            {
                return;
            }

            // With ClickWaitMilliseconds at 500, a click 300 ms after a reported one is dropped. A
            // value of zero or less never drops a click.
            if (m_sinceLastClick.IsRunning && m_sinceLastClick.ElapsedMilliseconds < ClickWaitMilliseconds)
            {
                return;
            }
            // Restarted only on a reported click, so dropped clicks do not extend the wait.
            m_sinceLastClick.Restart();

            if (ItemClicked != null)
            {
                ItemClicked(this, new BrowserItemClickedEventArgs(item));
            }
        }

        private void ListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Handled on the preview event, so it still fires when an element inside the item
            // handles the click.
            if (SingleClickToPrint)
            {
                RaiseItemClicked(ItemFromSource(e.OriginalSource));
            }
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!SingleClickToPrint)
            {
                RaiseItemClicked(ItemFromSource(e.OriginalSource));
            }
        }

        private void ListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter reports the selected item whatever SingleClickToPrint says, still subject
                // to ClickWaitMilliseconds. The key is marked handled even with no selection.
                RaiseItemClicked(_listBox.SelectedItem as IBrowserItem);
                e.Handled = true;
            }
        }
    }
}
