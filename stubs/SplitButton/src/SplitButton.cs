// Stand-in for the outside WPF SplitButton control: a small replacement written from its callers
// (Click, Content, Items, Visibility).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Wpf.Controls
{
    /// <summary>
    /// A button with a drop-down part. A click on the main part raises Click; a click on the arrow
    /// part (or on a button without content) opens the menu holding Items.
    /// </summary>
    [ContentProperty("Content")]
    public class SplitButton : Button
    {
        private const double m_arrowWidth = 14;

        private ContextMenu m_menu = new ContextMenu();

        public SplitButton()
        {
            m_menu.PlacementTarget = this;
            m_menu.Placement = PlacementMode.Bottom;
            ContextMenu = m_menu;
            Template = CreateTemplate();
            Background = SystemColors.ControlBrush;
            BorderBrush = SystemColors.ControlDarkBrush;
            BorderThickness = new Thickness(1);
        }

        /// <summary>
        /// The drop-down menu's items (MenuItem, Separator ...).
        /// </summary>
        public ItemCollection Items
        {
            get { return m_menu.Items; }
        }

        public bool IsDropDownOpen
        {
            get { return m_menu.IsOpen; }
            set { m_menu.IsOpen = value; }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(this);
            if (Content == null || position.X >= ActualWidth - m_arrowWidth)
            {
                IsDropDownOpen = !IsDropDownOpen;
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt || e.Key == Key.F4)
            {
                IsDropDownOpen = true;
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Border, the arrow part docked on the right, and the content.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));

            FrameworkElementFactory dock = new FrameworkElementFactory(typeof(DockPanel));
            border.AppendChild(dock);

            FrameworkElementFactory arrow = new FrameworkElementFactory(typeof(System.Windows.Shapes.Path));
            arrow.SetValue(DockPanel.DockProperty, Dock.Right);
            arrow.SetValue(FrameworkElement.WidthProperty, m_arrowWidth);
            arrow.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            arrow.SetValue(System.Windows.Shapes.Shape.StretchProperty, Stretch.None);
            arrow.SetValue(System.Windows.Shapes.Path.DataProperty, Geometry.Parse("M 3,0 L 11,0 L 7,4 Z"));
            arrow.SetValue(System.Windows.Shapes.Shape.FillProperty, new TemplateBindingExtension(ForegroundProperty));
            dock.AppendChild(arrow);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 2, 2, 2));
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            dock.AppendChild(content);

            ControlTemplate template = new ControlTemplate(typeof(SplitButton));
            template.VisualTree = border;
            return template;
        }
    }
}
