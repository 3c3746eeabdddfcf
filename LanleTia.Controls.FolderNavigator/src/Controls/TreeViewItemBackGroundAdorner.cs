using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LanleTia.Controls.FolderNavigator.Controls
{
    /// <summary>
    /// Draws the vertical guide line below a tree item's border, from the item down to the bottom
    /// of the tree's visible area.
    /// </summary>
    public class TreeViewItemBackGroundAdorner : Adorner
    {
        private TreeView _treeView;
        private Pen _linePen;

        public TreeViewItemBackGroundAdorner(Border adornedBorder, TreeView treeView)
            : base(adornedBorder)
        {
            _treeView = treeView;
            _linePen = new Pen(SystemColors.ControlDarkBrush, 1.0);
            _linePen.Freeze();
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            FrameworkElement border = AdornedElement as FrameworkElement;
            if (border == null || _treeView == null || !border.IsVisible)
            {
                return;
            }

            // The tree's bottom edge in the border's coordinates.
            Point treeOrigin = _treeView.TranslatePoint(new Point(0, 0), border);
            double bottom = treeOrigin.Y + _treeView.ActualHeight;
            double x = 8.5;
            if (bottom > border.ActualHeight)
            {
                drawingContext.DrawLine(_linePen, new Point(x, border.ActualHeight), new Point(x, bottom));
            }
        }
    }
}
