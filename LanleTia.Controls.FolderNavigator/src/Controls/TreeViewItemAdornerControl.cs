using LanleTia.Library.Graphics;
using LanleTia.Library.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LanleTia.Controls.FolderNavigator.Controls
{
    /// <summary>
    /// Hosts up to three adorners per tree item (background line, selection arrow, hover extender)
    /// and keeps them in step with the tree's scroll viewer and the window layout.
    /// </summary>
    public class TreeViewItemAdornerControl : UserControl
    {
        private AdornerLayer _treeViewAdornerLayer;
        private Window _mainParentWindow;
        /// <summary>
        /// Keyed by adorner type name, so each kind of adorner exists at most once per control.
        /// </summary>
        private Dictionary<string, Adorner> _adornerCollection = new Dictionary<string, Adorner>();
        /// <summary>
        /// One descriptor shared by every subscription made in Show; it reports changes of the
        /// computed horizontal scroll bar visibility, which raises no ordinary event.
        /// </summary>
        private DependencyPropertyDescriptor _horizontalScrollBarVisibilityPropertyNotifier = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedHorizontalScrollBarVisibilityProperty, typeof(ScrollViewer));

        /// <summary>
        /// static method on class that will update the specific values on the property that has been
        /// changed. In order to do this you need to cast the dependency object in order to see 
        /// if the change was updated
        /// </summary>
        private static void ShowAdornerCallback(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            // The callback is registered only by this class, but the cast is checked so any other
            // object is ignored.
            TreeViewItemAdornerControl navigator = obj as TreeViewItemAdornerControl;
            if (navigator != null)
            {
                navigator.Show();
            }
        }

        public TreeViewItemAdornerControl()
            : base()
        {
            LayoutUpdated += new System.EventHandler(TreeViewItemAdornerControl_LayoutUpdated);
        }

        public bool ShowArrowAdorner
        {
            get { return (bool)GetValue(ShowArrowAdornerProperty); }
            set { SetValue(ShowArrowAdornerProperty, value); }
        }

        public static readonly DependencyProperty ShowArrowAdornerProperty = DependencyProperty.Register("ShowArrowAdorner", typeof(bool), typeof(TreeViewItemAdornerControl), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ShowAdornerCallback)));

        public bool ShowExtenderAdorner
        {
            get { return (bool)GetValue(ShowExtenderAdornerProperty); }
            set { SetValue(ShowExtenderAdornerProperty, value); }
        }

        public static readonly DependencyProperty ShowExtenderAdornerProperty = DependencyProperty.Register("ShowExtenderAdorner", typeof(bool), typeof(TreeViewItemAdornerControl), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ShowAdornerCallback)));

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Only vertical scrolling redraws the guide line; horizontal-only scrolling and a
            // hidden viewer are skipped.
            if ((scrollViewer.Visibility == System.Windows.Visibility.Visible) && e.VerticalChange != 0 && _adornerCollection != null)
            {
                Adorner backgroundAdorner = null;
                if (_adornerCollection.TryGetValue(typeof(TreeViewItemBackGroundAdorner).Name, out backgroundAdorner))
                {
                    if (backgroundAdorner != null)
                    {
                        backgroundAdorner.InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Gives the arrow and extender the height of the horizontal scroll bar while it shows and
        /// zero otherwise, so they can leave room for it.
        /// </summary>
        private void HorizontalScrollBarIsVisibilityChanged(object sender, System.EventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            Adorner arrowAdorner = null;
            Adorner extenderAdorner = null;

            _adornerCollection.TryGetValue(typeof(TreeViewItemArrowAdorner).Name, out arrowAdorner);
            _adornerCollection.TryGetValue(typeof(TreeViewItemExtenderAdorner).Name, out extenderAdorner);

            // Example: a visible bar passes SystemParameters.HorizontalScrollBarHeight, while a
            // collapsed or hidden bar passes 0.
            if (scrollViewer.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                if (arrowAdorner != null)
                {
                    ((TreeViewItemArrowAdorner)arrowAdorner).HorizontalSrollBarHeight = SystemParameters.HorizontalScrollBarHeight;
                }
                if (extenderAdorner != null)
                {
                    ((TreeViewItemExtenderAdorner)extenderAdorner).HorizontalSrollBarHeight = SystemParameters.HorizontalScrollBarHeight;
                }
            }
            else
            {
                if (arrowAdorner != null)
                {
                    ((TreeViewItemArrowAdorner)arrowAdorner).HorizontalSrollBarHeight = 0;
                }
                if (extenderAdorner != null)
                {
                    ((TreeViewItemExtenderAdorner)extenderAdorner).HorizontalSrollBarHeight = 0;
                }
            }
        }

        /// <summary>
        /// Runs after every layout pass of this control, so the visibility checks below skip the
        /// assignment when the state already matches.
        /// </summary>
        void TreeViewItemAdornerControl_LayoutUpdated(object sender, System.EventArgs e)
        {
            if (_mainParentWindow != null && _treeViewAdornerLayer != null)
            {
                Grid parentGrid = _mainParentWindow.FindVisualChild<Grid>();
                // The adorners stay visible only while the first grid in the window has one child
                // fewer than it has rows; any other layout collapses the whole adorner layer.
                if (parentGrid != null && parentGrid.Children.Count == parentGrid.RowDefinitions.Count - 1)
                {
                    if (!_treeViewAdornerLayer.IsVisible)
                    {
                        _treeViewAdornerLayer.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    if (_treeViewAdornerLayer.IsVisible)
                    {
                        _treeViewAdornerLayer.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Show and create the adorners that will be used
        /// </summary>
        public void Show()
        {
            // Each lookup below ends the method silently when the expected template part is
            // absent, leaving the current adorners untouched.
            TreeViewItem treeViewItem = this.GetParentDependencyObject<TreeViewItem>();
            if (treeViewItem == null)
            {
                return;
            }
            Border treeViewItemBorder = treeViewItem.FindChildByName<Border>("TreeViewItemBorder");
            if (treeViewItemBorder == null)
            {
                return;
            }
            TreeView treeView = this.GetParentDependencyObject<TreeView>();
            if (treeView == null)
            {
                return;
            }
            ScrollViewer scrollViewer = treeView.FindChildByName<ScrollViewer>("TreeViewScrollViewer");
            if (scrollViewer == null)
            {
                return;
            }
            Window mainparentWindow = treeView.GetParentDependencyObject<Window>();
            // These handlers are detached before being attached, so repeated calls keep a single
            // subscription on the same scroll viewer.
            scrollViewer.ScrollChanged -= new ScrollChangedEventHandler(ScrollViewer_ScrollChanged);
            _horizontalScrollBarVisibilityPropertyNotifier.RemoveValueChanged(scrollViewer, HorizontalScrollBarIsVisibilityChanged);
            scrollViewer.ScrollChanged += new ScrollChangedEventHandler(ScrollViewer_ScrollChanged);
            _horizontalScrollBarVisibilityPropertyNotifier.AddValueChanged(scrollViewer, HorizontalScrollBarIsVisibilityChanged);
            _treeViewAdornerLayer = AdornerLayer.GetAdornerLayer(treeView);
            if (ShowArrowAdorner || ShowExtenderAdorner)
            {
                if (_treeViewAdornerLayer != null)
                {
                    // Keeping the window turns on the layout check; it is cleared again when no
                    // adorner is wanted.
                    _mainParentWindow = mainparentWindow;

                    // The background line is only made together with the arrow, so scrolling
                    // redraws it only when the arrow is shown.
                    if (ShowArrowAdorner)
                    {

                        //create background adorner
                        CreateBackgroundAdorner(treeViewItemBorder, treeView);

                        //create arrow adorner
                        CreateArrowAdorner(treeViewItemBorder, treeView);
                    }
                    else
                    {
                        RemoveAdorner(typeof(TreeViewItemArrowAdorner));
                        RemoveAdorner(typeof(TreeViewItemBackGroundAdorner));
                    }


                    if (ShowExtenderAdorner)
                    {
                        //create extender arrow
                        CreateExtenderAdorner(treeViewItemBorder, treeView);
                    }
                    else
                    {
                        RemoveAdorner(typeof(TreeViewItemExtenderAdorner));
                    }

                    // Applies the current scroll bar height at once, since the change notification
                    // fires only on later changes.
                    HorizontalScrollBarIsVisibilityChanged(scrollViewer, null);
                    return;
                }
            }
            // Reached when both flags are false or no adorner layer was found; the adorners are
            // removed from the layer but stay in the dictionary.
            if (_treeViewAdornerLayer != null && _adornerCollection != null)
            {
                foreach (Adorner adorner in _adornerCollection.Values)
                {
                    if (adorner != null)
                    {
                        _treeViewAdornerLayer.Remove(adorner);
                    }
                }
            }
            _mainParentWindow = null;
        }

        /// <summary>
        /// creates the background adorner that contains a vertical line below folder or file node
        /// </summary>
        /// <param name="border">border of the treeviewitem</param>
        /// <param name="treeView">treeview that adorner will appear in</param>
        private void CreateBackgroundAdorner(Border border, TreeView treeView)
        {
            TreeViewItemBackGroundAdorner backgroundAdorner = new TreeViewItemBackGroundAdorner(border, treeView);
            AddAdorner(backgroundAdorner, typeof(TreeViewItemBackGroundAdorner));
        }

        /// <summary>
        /// creates the adorner that shows the arrow on the treeviewitem child. This shows only on selection
        /// </summary>
        /// <param name="border">border of the treeviewitem</param>
        /// <param name="treeView">treeview that the node will be selected in</param>
        private void CreateArrowAdorner(Border border, TreeView treeView)
        {
            // The third argument is passed as false; its meaning lies in the adorner's
            // constructor.
            TreeViewItemArrowAdorner arrowAdorner = new TreeViewItemArrowAdorner(border, treeView, false);
            AddAdorner(arrowAdorner, typeof(TreeViewItemArrowAdorner));
        }

        /// <summary>
        /// creates the adorner that extends the border (hover) to the width of the treeview. This shows even if no selection
        /// </summary>
        /// <param name="border">border of the treeviewitem</param>
        /// <param name="treeView">treeview that the node will be selected in</param>
        private void CreateExtenderAdorner(Border border, TreeView treeView)
        {
            TreeViewItemExtenderAdorner extenderAdorner = new TreeViewItemExtenderAdorner(border, treeView, false);
            AddAdorner(extenderAdorner, typeof(TreeViewItemExtenderAdorner));
        }

        /// <summary>
        /// adds the adorner to the dictionary collection and the TreeView AdornerLayer.
        /// Also removes the existing adorner if one exists
        /// </summary>
        /// <param name="adorner">adorner to be added to adorner layer</param>
        /// <param name="typeOfAdorner">type of the adorner to be added</param>
        private void AddAdorner(Adorner adorner, System.Type typeOfAdorner)
        {
            if (typeOfAdorner == null || adorner == null || _treeViewAdornerLayer == null || _adornerCollection == null)
            {
                return;
            }
            // Must run before Add, because Dictionary.Add throws on a duplicate key when an
            // adorner of the same type already exists.
            RemoveAdorner(typeOfAdorner);

            _treeViewAdornerLayer.Add(adorner);
            _adornerCollection.Add(typeOfAdorner.Name, adorner);
        }

        /// <summary>
        /// removes the adorner from the dictionary collection and the TreeView AdornerLayer
        /// </summary>
        /// <param name="typeOfAdorner">type of adorner to be removed</param>
        private void RemoveAdorner(System.Type typeOfAdorner)
        {
            if (typeOfAdorner == null || _adornerCollection == null || _treeViewAdornerLayer == null)
            {
                return;
            }

            if (_adornerCollection.ContainsKey(typeOfAdorner.Name))
            {
                _treeViewAdornerLayer.Remove(_adornerCollection[typeOfAdorner.Name]);
                _adornerCollection.Remove(typeOfAdorner.Name);
            }
        }
    }
}
