using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LanleTia.Controls.FolderNavigator.Controls
{
    /// <summary>
    /// Extends a tree item's border background from the item's right edge to the tree's edge, so
    /// the hover and selection highlight spans the whole row.
    /// </summary>
    public class TreeViewItemExtenderAdorner : Adorner
    {
        private TreeView _treeView;
        private bool _onLeftSide;
        private double _horizontalScrollBarHeight;

        /// <param name="onLeftSide">true extends towards the tree's left edge instead of its right edge</param>
        public TreeViewItemExtenderAdorner(Border adornedBorder, TreeView treeView, bool onLeftSide)
            : base(adornedBorder)
        {
            _treeView = treeView;
            _onLeftSide = onLeftSide;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Height of the visible horizontal scroll bar (0 when none); the extension stops above it.
        /// </summary>
        public double HorizontalSrollBarHeight
        {
            get { return _horizontalScrollBarHeight; }
            set
            {
                _horizontalScrollBarHeight = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Border border = AdornedElement as Border;
            if (border == null || _treeView == null || !border.IsVisible || border.Background == null)
            {
                return;
            }

            Point treeOrigin = _treeView.TranslatePoint(new Point(0, 0), border);
            double top = System.Math.Max(0, treeOrigin.Y);
            double bottom = System.Math.Min(border.ActualHeight, treeOrigin.Y + _treeView.ActualHeight - _horizontalScrollBarHeight);
            if (bottom <= top)
            {
                return;
            }

            double from = _onLeftSide ? treeOrigin.X : border.ActualWidth;
            double to = _onLeftSide ? 0 : treeOrigin.X + _treeView.ActualWidth;
            if (to > from)
            {
                drawingContext.DrawRectangle(border.Background, null, new Rect(new Point(from, top), new Point(to, bottom)));
            }
        }
    }
}
