// Helpers shared by the suite's WinForms programs.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Seagull.BtSystem.BtStringResources;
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
            private static string m_appName = string.Empty;

        /// <summary>The running program's name, used in its messages.</summary>
        public static string AppName
        {
            get { return m_appName; }
            set { m_appName = value; }
        }

        /// <summary>
        /// The user interface language stored for the suite (CultureSupport's registry value); null when none is stored.
        /// </summary>
        public static CultureInfo ReadRegistryLanguagePath()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(CultureSupport.CultureRegistryPath))
            {
                string name = key == null ? null : key.GetValue(CultureSupport.CultureRegistryValue) as string;
                return string.IsNullOrEmpty(name) ? null : new CultureInfo(name);
            }
        }

        /// <summary>Opens a help file at a topic; false when the file is missing or can't be opened.</summary>
        public static bool SpawnHelpFileWithTopic(string helpFile, string topic)
        {
            if (string.IsNullOrEmpty(helpFile) || !File.Exists(helpFile))
            {
                return false;
            }
            try
            {
                Process.Start("hh.exe", string.Format("\"{0}::/{1}\"", helpFile, topic));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>A text that names a string resource (IDS_...) becomes that string; any other text stays.</summary>
        public static string ReplaceIDSString(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.StartsWith("IDS_", StringComparison.Ordinal))
            {
                return text;
            }
            string value = BtStrings.ResourceManager.GetString(text.Trim(), BtStrings.Culture);
            return value ?? text;
        }

        /// <summary>Expands the control's text and its child controls' texts.</summary>
        public static void ReplaceIDSString(Control control)
        {
            control.Text = ReplaceIDSString(control.Text);
            foreach (Control child in control.Controls)
            {
                ReplaceIDSString(child);
            }
        }
    }
}
