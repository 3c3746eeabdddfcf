// Helpers shared by the suite's WinForms programs.
using System;
using System.Windows.Forms;
using Seagull.Framework.Utility;

namespace Seagull.BtSystem.UI
{
    public static class UiHelper
    {
        /// <summary>
        /// Sets up a Tools menu item that starts another program of the suite: the item keeps the
        /// program's file name in its Tag and is enabled only when the program is installed.
        /// </summary>
        public static void InitializeToolsMenuItem(ToolStripMenuItem item, string exeName)
        {
            item.Tag = exeName;
            item.Enabled = SeagullAppManager.IsInstalled(exeName);
        }
    }
}
