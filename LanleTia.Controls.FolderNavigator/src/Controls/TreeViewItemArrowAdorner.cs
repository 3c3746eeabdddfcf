using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LanleTia.Controls.FolderNavigator.Controls
{
    /// <summary>
    /// Draws the selection arrow at the tree's edge, level with the selected item, pointing out of
    /// the tree towards the browser.
    /// </summary>
    public class TreeViewItemArrowAdorner : Adorner
    {
        private const double ArrowSize = 8.0;

        private TreeView _treeView;
        private bool _onLeftSide;
        private double _horizontalScrollBarHeight;

        /// <param name="onLeftSide">true puts the arrow at the tree's left edge instead of its right edge</param>
        public TreeViewItemArrowAdorner(Border adornedBorder, TreeView treeView, bool onLeftSide)
            : base(adornedBorder)
        {
            _treeView = treeView;
            _onLeftSide = onLeftSide;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Height of the visible horizontal scroll bar (0 when none); the arrow is not drawn over it.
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
            FrameworkElement border = AdornedElement as FrameworkElement;
            if (border == null || _treeView == null || !border.IsVisible)
            {
                return;
            }

            Point treeOrigin = _treeView.TranslatePoint(new Point(0, 0), border);
            double middle = border.ActualHeight / 2;
            double visibleBottom = treeOrigin.Y + _treeView.ActualHeight - _horizontalScrollBarHeight;
            if (middle - ArrowSize < treeOrigin.Y || middle + ArrowSize > visibleBottom)
            {
                return;
            }

            double edge = _onLeftSide ? treeOrigin.X : treeOrigin.X + _treeView.ActualWidth;
            double tip = _onLeftSide ? edge + ArrowSize : edge - ArrowSize;

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(new Point(edge, middle - ArrowSize), true, true);
                context.LineTo(new Point(tip, middle), true, false);
                context.LineTo(new Point(edge, middle + ArrowSize), true, false);
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(SystemColors.WindowBrush, new Pen(SystemColors.ControlDarkBrush, 1.0), geometry);
        }
    }
}
