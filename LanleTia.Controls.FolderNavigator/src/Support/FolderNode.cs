using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace LanleTia.Controls.FolderNavigator.Support
{
  /// <summary>
  /// One folder in the navigator tree. Every property the tree template binds to reports its
  /// changes; the children are filled by the caller (the navigator only reads them).
  /// </summary>
  public class FolderNode : IFolderNode, INotifyPropertyChanged
  {
    public const string DefaultImageResourceName = "LanleTia.Controls.FolderNavigator.Images.Folder.png";

    /// <summary>
    /// Loaded once and shared by every node that shows the folder image. It is frozen so one
    /// instance can serve all nodes.
    /// </summary>
    private static BitmapSource _defaultImage;

    private bool _isSelected;
    private bool _isExpanded;
    private bool _showLoadingBar;
    private BitmapSource _image;
    private string _imagePath;
    private string _displayName;
    private string _fullPath;
    private object _data;
    private bool _childrenPopulated;
    private bool _childrenPopulating;
    /// <summary>
    /// Starts on, so a new node shows the folder image until one of its own is set.
    /// </summary>
    private bool _useDefaultImage = true;
    private ObservableCollection<IFolderNode> _children = new ObservableCollection<IFolderNode>();
    private IFolderNode _parent;

    public event PropertyChangedEventHandler PropertyChanged;

    public FolderNode(string displayName, string fullPath, object data, IFolderNode parent)
    {
      _displayName = displayName;
      _fullPath = fullPath;
      _data = data;
      _parent = parent;
    }

    public bool IsSelected
    {
      get { return _isSelected; }
      // Raises only on a real change. The setters from Image on raise on every assignment, even
      // with an unchanged value.
      set { if (_isSelected != value) { _isSelected = value; OnPropertyChanged("IsSelected"); } }
    }

    public bool IsExpanded
    {
      get { return _isExpanded; }
      set { if (_isExpanded != value) { _isExpanded = value; OnPropertyChanged("IsExpanded"); } }
    }

    public bool ShowLoadingBar
    {
      get { return _showLoadingBar; }
      set { if (_showLoadingBar != value) { _showLoadingBar = value; OnPropertyChanged("ShowLoadingBar"); } }
    }

    /// <summary>
    /// The node's own image, or the embedded folder image while none is set and UseDefaultImage
    /// is on.
    /// </summary>
    public BitmapSource Image
    {
      get
      {
        // An image of its own always wins. With no image and UseDefaultImage off, null is
        // returned.
        if (_image == null && _useDefaultImage)
        {
          return DefaultImage;
        }
        return _image;
      }
      // Setting null brings the folder image back while UseDefaultImage is on.
      set { _image = value; OnPropertyChanged("Image"); }
    }

    public string ImagePath
    {
      get { return _imagePath; }
      set { _imagePath = value; OnPropertyChanged("ImagePath"); }
    }

    public string DisplayName
    {
      get { return _displayName; }
      set { _displayName = value; OnPropertyChanged("DisplayName"); }
    }

    public string FullPath
    {
      get { return _fullPath; }
      set { _fullPath = value; OnPropertyChanged("FullPath"); }
    }

    public object Data
    {
      get { return _data; }
      set { _data = value; OnPropertyChanged("Data"); }
    }

    public bool ChildrenPopulated
    {
      get { return _childrenPopulated; }
      set { _childrenPopulated = value; OnPropertyChanged("ChildrenPopulated"); }
    }

    public bool ChildrenPopulating
    {
      get { return _childrenPopulating; }
      set { _childrenPopulating = value; OnPropertyChanged("ChildrenPopulating"); }
    }

    public ObservableCollection<IFolderNode> Children
    {
      get { return _children; }
    }

    public IFolderNode Parent
    {
      get { return _parent; }
    }

    public bool UseDefaultImage
    {
      get { return _useDefaultImage; }
      // Image is raised as well, because its value depends on this flag.
      set { _useDefaultImage = value; OnPropertyChanged("UseDefaultImage"); OnPropertyChanged("Image"); }
    }

    /// <summary>
    /// True when a child has this display name (folder names compare without case).
    /// </summary>
    public bool ContainsChild(string name)
    {
      // Null children are skipped. A null name matches only a child whose name is null.
      foreach (IFolderNode child in _children)
      {
        if (child != null && string.Equals(child.DisplayName, name, StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
      }
      return false;
    }

    public override string ToString()
    {
      return _displayName;
    }

    private static BitmapSource DefaultImage
    {
      get
      {
        // If the resource does not load, the field stays null and the next read tries again.
        if (_defaultImage == null)
        {
          _defaultImage = ImageWorker.GetImage(DefaultImageResourceName);
          // Bitmaps that cannot be frozen are kept as they are.
          if (_defaultImage != null && _defaultImage.CanFreeze)
          {
            _defaultImage.Freeze();
          }
        }
        return _defaultImage;
      }
    }

    private void OnPropertyChanged(string propertyName)
    {
      // Copied to a local, so a handler removed between the check and the call does not cause a
      // call through null.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
