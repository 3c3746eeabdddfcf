using System.Windows;
using System.Windows.Controls;

namespace LanleTia.Controls.LabelBrowser
{
    /// <summary>
    /// The browser's list: gives each item container the tool tip template of its item's
    /// CustomToolTipResourceDictionary.
    /// </summary>
    public class BrowserListBox : ListBox
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            FrameworkElement container = element as FrameworkElement;
            BrowserItemBase browserItem = item as BrowserItemBase;
            if (container == null || browserItem == null)
            {
                return;
            }

            // Cleared first, so a container reused for another item does not keep the previous
            // item's tool tip.
            container.ToolTip = null;
            ResourceDictionary toolTips = browserItem.CustomToolTipResourceDictionary;
            // Without the template key no tool tip is set at all.
            if (browserItem.ShowToolTip && toolTips != null && toolTips.Contains(LabelBrowser.ToolTipTemplateKey))
            {
                // The item itself is the content, so the template binds straight to its
                // properties.
                container.ToolTip = new ToolTip
                {
                    Content = browserItem,
                    ContentTemplate = toolTips[LabelBrowser.ToolTipTemplateKey] as DataTemplate
                };
            }
        }
    }
}
