// Replacement for the DevExpress menus (DevExpress.Utils.Menu): a popup menu of items, shown as a
// WinForms context menu.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    public class DXPopupMenu
    {
        private readonly DXMenuItemCollection m_items = new DXMenuItemCollection();

        public DXMenuItemCollection Items
        {
            get { return m_items; }
        }

        public ContextMenuStrip ToContextMenuStrip()
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (DXMenuItem item in m_items)
            {
                DXMenuItem source = item;
                ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Caption, item.Image);
                menuItem.Enabled = item.Enabled;
                menuItem.Click += delegate { source.PerformClick(); };
                strip.Items.Add(menuItem);
            }
            return strip;
        }
    }

    public class DXMenuItemCollection : List<DXMenuItem>
    {
    }

    public class DXMenuItem
    {
        private string m_caption;
        private bool m_enabled = true;

        public DXMenuItem(string caption)
        {
            m_caption = caption;
        }

        public event EventHandler Click;

        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Image Image { get; set; }

        public object Tag { get; set; }

        /// <summary>Raises Click when the item is enabled.</summary>
        public void PerformClick()
        {
            if (m_enabled && Click != null)
                Click(this, EventArgs.Empty);
        }
    }
}
