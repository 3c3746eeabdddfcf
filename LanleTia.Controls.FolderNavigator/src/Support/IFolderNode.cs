/*
 * Describes a tree node for the navigator. FullPath drives every path lookup, Children and Parent
 * give the structure, and IsSelected and IsExpanded mirror the tree state. ChildrenPopulating and
 * ChildrenPopulated decide how long SetPathWorker waits before scanning children.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace LanleTia.Controls.FolderNavigator.Support
{
  public interface IFolderNode
  {
    bool IsSelected { get; set; }

    bool IsExpanded { get; set; }

    bool ShowLoadingBar { get; set; }

    BitmapSource Image { get; set; }

    string ImagePath { get; set; }

    string DisplayName { get; set; }

    string FullPath { get; set; }

    object Data { get; set; }

    bool ChildrenPopulated { get; set; }

    bool ChildrenPopulating { get; set; }

    ObservableCollection<IFolderNode> Children { get; }

    IFolderNode Parent { get; }

    bool UseDefaultImage { get; set; }

    bool ContainsChild(string name);
  }
}
