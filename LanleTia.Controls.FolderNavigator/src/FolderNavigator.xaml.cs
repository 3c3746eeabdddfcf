/*
 * Wraps a TreeView of IFolderNode items and turns its item selection and expansion routed events
 * into the public Selected and Expanded events. SetPath hands a target path to SetPathWorker on a
 * thread-pool thread. The worker walks down from a matching root, expanding each ancestor and
 * selecting the target through SetAsExpanded and SetAsSelected, which marshal to the dispatcher.
 * The _skipSelection flag lets SetAsSelected suppress the Selected event for one programmatic
 * selection. Hiding the control through SetVisibility can stash the selected node, which the
 * visibility handler restores on the next show.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LanleTia.Controls.FolderNavigator.Support;
using System.Collections.ObjectModel;
using LanleTia.Library.Helpers;
using System.Threading;

namespace LanleTia.Controls.FolderNavigator
{
  /// <summary>
  /// Interaction logic for FolderNavigator.xaml
  /// </summary>
  public partial class FolderNavigator : UserControl
  {
    private event EventHandler<FolderNavigatorClickedArgs> Clicked;

    /// <summary>
    /// Wraps the private Clicked event; it fires for user selections and for SetAsSelected with
    /// updateBrowser true, but not for selections swallowed by _skipSelection.
    /// </summary>
    public event EventHandler<FolderNavigatorClickedArgs> Selected
    {
      add { Clicked += value; }
      remove { Clicked -= value; }
    }

    public bool ShowIcons
    {
      get { return (bool)GetValue(ShowIconsDependencyProperty); }
      set { SetValue(ShowIconsDependencyProperty, value); }
    }

    public static readonly DependencyProperty ShowIconsDependencyProperty =
        DependencyProperty.Register(
            "ShowIcons", typeof(bool), typeof(FolderNavigator), new FrameworkPropertyMetadata(true));
    
    private event EventHandler<FolderNavigatorClickedArgs> ToggledExpanded;

    public event EventHandler<FolderNavigatorClickedArgs> Expanded
    {
      add { ToggledExpanded += value; }
      remove { ToggledExpanded -= value; }
    }

    
    /// <summary>
    /// Rebuilt by ShowRootNode and holding the ShowLoadingNode placeholder; the constructor binds
    /// the tree to RootNodes, not to this collection.
    /// </summary>
    private ObservableCollection<IFolderNode> _boundedCollectionOfNodes = new ObservableCollection<IFolderNode>();
    
    private bool _skipSelection = false;

    /// <summary>
    /// Set only when the control hides with SaveSelectedItem true; it is restored and cleared on
    /// the next show if no node got selected meanwhile.
    /// </summary>
    private IFolderNode _savedSelectedItem = null;

    private bool _showRootNode = false;
    
    private ObservableCollection<IFolderNode> _rootNodes = new ObservableCollection<IFolderNode>();
    
    public FolderNavigator()
        : base()
    {
      this.InitializeComponent();

      this.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/LanleTia.Controls.FolderNavigator;component/Views/FolderView.xaml", UriKind.Relative)) as ResourceDictionary);
      _folderTreeViewNavigator.ItemsSource = this.RootNodes;
    }
    
    /// <summary>
    /// Ignores sources that are not TreeViewItems or whose DataContext is not an IFolderNode; the
    /// args carry the node but not its new expansion state.
    /// </summary>
    private void Expanded_Click(object sender, RoutedEventArgs e)
    {
      TreeViewItem item = e.OriginalSource as TreeViewItem;
      if(item == null)
      {
        return;
      }
      
      IFolderNode node = item.DataContext as IFolderNode;
      if (node == null)
      {
        return;
      }
      
      if(ToggledExpanded != null)
      {
        ToggledExpanded(this, new FolderNavigatorClickedArgs() {SelectedNode = node});
      }
            
    }

    /// <summary>
    /// A swallowed selection resets _skipSelection, so exactly one event is suppressed per
    /// programmatic selection; the item is scrolled into view either way.
    /// </summary>
    private void FolderTreeViewNavigator_ItemSelected(object sender, RoutedEventArgs e)
    {
      if (_skipSelection)
      {
        _skipSelection = false;
        e.Handled = true;
      }
      else
      {
        FolderNodeSelected(e.OriginalSource as DependencyObject);  
      }
      BringSelectedIntoView(e.OriginalSource as DependencyObject);
    }


    /// <summary>
    /// SaveSelectedItem is consumed here. On hide it decides whether the deselected node is kept,
    /// and it is reset after use, so each hide needs its own SetVisibility call to save. On show
    /// the saved node is reselected without raising Selected.
    /// </summary>
    private void FolderNavigator_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (((bool)e.NewValue) == true)
      {
        IFolderNode selectNodeToKeepState = _folderTreeViewNavigator.SelectedItem as IFolderNode;
        _folderTreeViewNavigator.Visibility = Visibility.Visible;
        SaveSelectedItem = false;
        if(selectNodeToKeepState == null && _savedSelectedItem != null)
        {
          SetAsSelected(_savedSelectedItem, false);
          _savedSelectedItem = null;
        }
      }
      else
      {
        IFolderNode firstSelectedNode = _folderTreeViewNavigator.SelectedItem as IFolderNode;
        if (firstSelectedNode != null)
        {
          _savedSelectedItem = null;
          if (SaveSelectedItem)
          {
            _savedSelectedItem = firstSelectedNode;
          }
          firstSelectedNode.IsSelected = false;
          SaveSelectedItem = false;
        }
        _folderTreeViewNavigator.Visibility = Visibility.Collapsed; 
      }
    }

    /// <summary>
    /// FullPath is compared with case-sensitive ordinal equality; null children are skipped, and a
    /// null parent, an empty path or no match gives -1.
    /// </summary>
    public int GetChildIndexByPath(IFolderNode parent, string childPath)
    {
      if (parent == null || string.IsNullOrEmpty(childPath))
      {
        return -1;
      }

      for (int index = 0; index < parent.Children.Count; index++)
      {
        if (parent.Children[index] != null && parent.Children[index].FullPath.Equals(childPath))
        {
          return index;
        }
      }

      return -1;
    }

    public IFolderNode GetChildByPath(IFolderNode parent, string childPath)
    {
      int index = GetChildIndexByPath(parent, childPath);

      if (index <= -1)
      {
        return null;
      }

      return parent.Children[index]; 
    }

    /// <summary>
    /// Returns at once. Nothing is queued for an empty path or when the selected node already has
    /// that FullPath, which is compared case-sensitively here but case-insensitively in the worker.
    /// </summary>
    public void SetPath(string folderPath)
    {
      if(!string.IsNullOrEmpty(folderPath))
      {
        IFolderNode selectedItem = _folderTreeViewNavigator.SelectedItem as IFolderNode;
        if (selectedItem == null || !selectedItem.FullPath.Equals(folderPath))
        {
          ThreadPool.QueueUserWorkItem(new WaitCallback(SetPathWorker), folderPath);
        }
      }
    }

    public void ClearSelectedItem()
    {
      foreach(IFolderNode rootNode in RootNodes)
      {
        ClearSelected(rootNode);
      } 
    }

    private void ClearSelected(IFolderNode node)
    {
      if(node == null)
      {
        return;
      }

      foreach(IFolderNode child in node.Children)
      {
        ClearSelected(child);
      }

      if (node.IsSelected)
      {
        node.IsSelected = false;   
      }

    }

    public ObservableCollection<IFolderNode> RootNodes
    {
      get { return this._rootNodes; }
      // The lookups, ShowRootNode and SetPathWorker use the new collection; the tree's ItemsSource
      // keeps the instance bound in the constructor.
      set { _rootNodes = value; }
    }


    /// <summary>
    /// Every set, even to the same value as Refresh does, rebuilds _boundedCollectionOfNodes on the
    /// dispatcher. True copies all roots; false copies the sole root's children and leaves the
    /// collection untouched when there are zero or several roots.
    /// </summary>
    public bool ShowRootNode
    {
      get { return _showRootNode; }
      set 
      {
        _showRootNode = value;
        if(value)
        {
          ShowChildrenWithRootNode();
        }
        else
        {
          ShowChildrenWithoutRootNode();
        }
      }
    }

    public IFolderNode SetLoadingNode
    {
      private get;
      set;
    }

    /// <summary>
    /// True adds the placeholder only to an empty collection, so it never sits beside real nodes;
    /// false removes it. This does nothing until SetLoadingNode is assigned.
    /// </summary>
    public bool ShowLoadingNode
    {
      set
      {
        if(SetLoadingNode == null)
        {
          return;
        }

        if(value)
        {
          if(!this._boundedCollectionOfNodes.Contains(SetLoadingNode) && this._boundedCollectionOfNodes.Count < 1) // Count < 1 don't flicker
          {
            this._boundedCollectionOfNodes.Add(SetLoadingNode);
          }
        }
        else
        {
          if(this._boundedCollectionOfNodes.Contains(SetLoadingNode))
          {
            this._boundedCollectionOfNodes.Remove(SetLoadingNode);
          }
        }
      }
    }

    /// <summary>
    /// Finds the node whose FullPath leaves a single segment of childPath. The node's FullPath is
    /// removed and leading separators are trimmed; a remainder with no separator means this node is
    /// the parent, otherwise the children are tried and the first hit wins. With a backslash
    /// separator, C:\Data and C:\Data\Sub\File leave Sub\File, so it recurses; the child
    /// C:\Data\Sub leaves File and is returned.
    /// </summary>
    public IFolderNode GetParentNode(IFolderNode posibleParent, string childPath, char[] separators)
    {
      if (childPath == null || posibleParent == null)
      {
        return null;
      }

      if (!childPath.Contains(posibleParent.FullPath))
      {
        return null;
      }

      // With no separators IndexOfAny finds nothing, so the first node whose FullPath occurs in
      // childPath is returned; TrimStart with an empty array trims whitespace.
      if (separators == null)
      {
        separators = new char[] { };
      }

      string subChildPath = childPath.Replace(posibleParent.FullPath, string.Empty).TrimStart(separators);
      int nextFolderIndex = subChildPath.IndexOfAny(separators);

      if (nextFolderIndex < 0)
      {
        return posibleParent;
      }
      else
      {
        IFolderNode innerNode;
        foreach (IFolderNode node in posibleParent.Children)
        {
          innerNode = this.GetParentNode(node, childPath, separators);
          if (innerNode != null)
          {
            return innerNode;
          }
        }
      }
      return null;
    }

    public IFolderNode GetParentNodeByPath(string childPath, char[] separators)
    {
      IFolderNode returnValue = null;
      foreach (IFolderNode root in RootNodes)
      {
        returnValue = this.GetParentNode(root, childPath, separators);
        if (returnValue != null)
        {
          return returnValue; 
        }
      }
      return returnValue;
    }

    public Thickness NavigatorMargin
    {
      set
      {
        if(_folderTreeViewNavigator != null)
        {
          _folderTreeViewNavigator.Margin = value;
        }
      }
    }

    public bool SaveSelectedItem
    {
      get;
      set; 
    }

    /// <summary>
    /// Off the UI thread it re-enters itself through a synchronous Invoke at Input priority on the
    /// application dispatcher, blocking the caller until IsExpanded is set.
    /// </summary>
    public void SetAsExpanded(IFolderNode itemToExpand, bool expand)
    {
      if (itemToExpand == null)
      {
        return;
      }

      if (Application.Current.Dispatcher.CheckAccess())
      {
        itemToExpand.IsExpanded = expand;
      }
      else
      {
        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input, new ThreadStart(delegate
        {
          SetAsExpanded(itemToExpand, expand);
        }));
      }
      
    }

    /// <summary>
    /// ClearSelectedItem runs on _folderNavigatorControl before the visibility check, so a hidden
    /// control still clears but selects nothing. _skipSelection is set before IsSelected so that
    /// the following selection event knows whether to raise Selected; an item that is already
    /// selected is left alone and the flag is not touched.
    /// </summary>
    public void SetAsSelected(IFolderNode itemToSelect, bool updateBrowser)
    {
      if(itemToSelect == null)
      {
        return;
      }
      if (Application.Current.Dispatcher.CheckAccess())
      {
        this._folderNavigatorControl.ClearSelectedItem();
        if(Visibility != System.Windows.Visibility.Visible)
        {
          return;
        }
        if (!itemToSelect.IsSelected)
        {
          this._skipSelection = !updateBrowser;
          itemToSelect.IsSelected = true;
          _folderTreeViewNavigator.Focus();
        }        
      }
      else
      {
        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input, new ThreadStart(delegate
        {
          SetAsSelected(itemToSelect, updateBrowser);
        }));
      }       
    }

    public void Refresh()
    {
      ShowRootNode = ShowRootNode;
    }




    #region Private Methods
    private void BringSelectedIntoView(DependencyObject item)
    {
      //force item into view
      TreeViewItem treeViewItem = WPFHelper.GetParentDependencyObject<TreeViewItem>(item);
      if (treeViewItem != null)
      {
        // The rect starts at the item's origin with height 100, so the scroll host is asked to
        // show that band rather than the item's whole bounds.
        treeViewItem.BringIntoView(new Rect(new Size(0, 100)));
      }
    }


    private void ShowChildrenWithoutRootNode()
    {
      if (Application.Current.Dispatcher.CheckAccess())
      {
        if (this._rootNodes != null && this._rootNodes.Count == 1)
        {
          this._boundedCollectionOfNodes.Clear();
          foreach (IFolderNode child in this._rootNodes[0].Children)
          {
            this._boundedCollectionOfNodes.Add(child);
          }
        }
      }
      else
      {
        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input, new ThreadStart(delegate
        {
          ShowChildrenWithoutRootNode();
        }));
      }

    }

    private void ShowChildrenWithRootNode()
    {
      if (Application.Current.Dispatcher.CheckAccess())
                {
                    if (this._rootNodes != null)
                    {
                        this._boundedCollectionOfNodes.Clear();
                        foreach (IFolderNode child in this._rootNodes)
                        {
                            this._boundedCollectionOfNodes.Add(child);
                        }
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input, new ThreadStart(delegate
                    {
                        ShowChildrenWithRootNode();
                    }));
                }
    }

    private void FolderNodeSelected(DependencyObject item)
    {
      TreeViewItem treeViewItem = WPFHelper.GetParentDependencyObject<TreeViewItem>(item);
      if (treeViewItem != null && treeViewItem.DataContext != null && treeViewItem.DataContext is IFolderNode)
      {
        IFolderNode selectedValue = (IFolderNode)treeViewItem.DataContext;
        if (Clicked != null)
        {
          Clicked(this, new FolderNavigatorClickedArgs() { SelectedNode = selectedValue });
        }
      }
    }    

    /// <summary>
    /// Runs on a thread-pool thread. From each root whose FullPath occurs in the target it walks
    /// down. A node equal to the target, ignoring case, is selected without raising Selected.
    /// Otherwise, once its children are loaded, the node is expanded and the walk moves to a child
    /// whose FullPath occurs in the target.
    /// </summary>
    private void SetPathWorker(object folderPath)
    {
      string strFolderPath = folderPath as String;

      if (string.IsNullOrEmpty(strFolderPath))
      {
        return;
      }

      bool continueWhile = true;
      for (int rootIndex = 0; rootIndex < _rootNodes.Count && continueWhile != false; rootIndex++)
      {
        IFolderNode currentNode = _rootNodes[rootIndex];
        if (currentNode != null)
        {
          if (!strFolderPath.Contains(currentNode.FullPath))
          {
            continue;
          }
        }
        while (currentNode != null && continueWhile)
        {
          if (currentNode.FullPath.Equals(strFolderPath, StringComparison.CurrentCultureIgnoreCase))
          {
            //Done expanded and selected it
            SetAsSelected(currentNode, false);
            continueWhile = false;
            break;
          }
          else
          {
            // Polls without sleeping until ChildrenPopulated is true and ChildrenPopulating is
            // false, or 30 seconds pass; after a timeout the scan still uses whatever children
            // exist.
            Stopwatch timer = new Stopwatch();
            timer.Start();
            bool timmedOut = false;
            while ((currentNode.ChildrenPopulating || !currentNode.ChildrenPopulated) && !timmedOut)
            {
              if (timer.Elapsed > TimeSpan.FromSeconds(30))
              {
                timmedOut = true;
              }
            }
            timer.Stop();
            continueWhile = false;
            // Scanning from the end means that when several children occur in the target, such as
            // C:\A and C:\AB for C:\AB\X, the one later in Children is taken.
            for (int folderIndex = currentNode.Children.Count - 1; folderIndex >= 0; folderIndex--)
            {
              if (currentNode.Children[folderIndex] != null && strFolderPath.Contains(currentNode.Children[folderIndex].FullPath))
              {
                SetAsExpanded(currentNode, true);
                currentNode = currentNode.Children[folderIndex];
                continueWhile = true;
                break;
              }
            }
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// The flag is set before base.Visibility changes so the IsVisibleChanged handler sees it;
    /// false hides without saving the selection.
    /// </summary>
    public void SetVisibility(Visibility visibility, bool saveSelectedItem)
    {
      SaveSelectedItem = saveSelectedItem;
      base.Visibility = visibility;
    }

    /// <summary>
    /// Hides rather than overrides UIElement.Visibility, so only calls through a
    /// FolderNavigator-typed reference reach SetVisibility, and those always save the selection.
    /// </summary>
    public Visibility Visibility
    {
      get { return base.Visibility; }
      set { SetVisibility(value, true); }
    }

    public Brush SelectedItemBackgroundBrush
    {
      get { return _selectedItemBrush; }
      set 
      { 
        _selectedItemBrush = value;
        _folderTreeViewNavigator.BorderBrush = value;
      }
    }

    private Brush _selectedItemBrush;

  }
}
