// Replacement for the recent-files menu classes: a list of recently used files, newest first,
// kept in the registry under HKEY_CURRENT_USER and shown as menu items.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

public class MruStripMenu
{
    /// <summary>Called when a recent file's item is clicked: its 0-based place and its file name.</summary>
    public delegate void ClickedHandler(int number, string filename);

    private readonly List<string> m_files = new List<string>();
    private readonly ClickedHandler m_clickedHandler;
    private readonly string m_registryKeyName;
    private readonly int m_maxEntries;

    public MruStripMenu(ClickedHandler clickedHandler, string registryKeyName, int maxEntries)
    {
        m_clickedHandler = clickedHandler;
        m_registryKeyName = registryKeyName;
        m_maxEntries = Math.Max(1, maxEntries);
    }

    public int NumEntries
    {
        get { return m_files.Count; }
    }

    public string[] GetFiles()
    {
        return m_files.ToArray();
    }

    /// <summary>Puts the file at the top of the list; the oldest one drops off past the maximum.</summary>
    public void AddFile(string filename)
    {
        if (String.IsNullOrEmpty(filename))
            return;
        string fullName = filename.Contains("://") ? filename : Path.GetFullPath(filename);
        RemoveEntry(fullName);
        m_files.Insert(0, fullName);
        while (m_files.Count > m_maxEntries)
            m_files.RemoveAt(m_files.Count - 1);
        UpdateMenu();
    }

    public void RemoveFile(string filename)
    {
        if (String.IsNullOrEmpty(filename))
            return;
        RemoveEntry(filename.Contains("://") ? filename : Path.GetFullPath(filename));
        UpdateMenu();
    }

    public void SaveToRegistry()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_registryKeyName))
        {
            key.SetValue("max", m_maxEntries);
            for (int i = 0; i < m_maxEntries; i++)
            {
                string name = "File" + (i + 1);
                if (i < m_files.Count)
                    key.SetValue(name, m_files[i]);
                else if (key.GetValue(name) != null)
                    key.DeleteValue(name);
            }
        }
    }

    public void LoadFromRegistry()
    {
        m_files.Clear();
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_registryKeyName))
        {
            if (key != null)
            {
                for (int i = 0; i < m_maxEntries; i++)
                {
                    string file = key.GetValue("File" + (i + 1)) as string;
                    if (!String.IsNullOrEmpty(file))
                        m_files.Add(file);
                }
            }
        }
        UpdateMenu();
    }

    /// <summary>Shows the list in the menu.</summary>
    protected virtual void UpdateMenu()
    {
    }

    protected ToolStripMenuItem CreateItem(int number)
    {
        string file = m_files[number];
        ToolStripMenuItem item = new ToolStripMenuItem("&" + (number + 1) + " " + ShortName(file));
        item.ToolTipText = file;
        item.Tag = file;
        item.Click += delegate { if (m_clickedHandler != null) m_clickedHandler(number, file); };
        return item;
    }

    private static string ShortName(string file)
    {
        return file.Length <= 60 ? file : "..." + file.Substring(file.Length - 57);
    }

    private void RemoveEntry(string fullName)
    {
        m_files.RemoveAll(f => String.Equals(f, fullName, StringComparison.OrdinalIgnoreCase));
    }
}

/// <summary>
/// The recent files shown inline in a menu, in place of a placeholder item that stays hidden.
/// </summary>
public class MruStripMenuInline : MruStripMenu
{
    private readonly ToolStripMenuItem m_owningMenu;
    private readonly ToolStripMenuItem m_placeholder;
    private readonly List<ToolStripItem> m_items = new List<ToolStripItem>();

    public MruStripMenuInline(ToolStripMenuItem owningMenu, ToolStripMenuItem recentFileMenuItem, ClickedHandler clickedHandler, string registryKeyName, int maxEntries)
        : base(clickedHandler, registryKeyName, maxEntries)
    {
        m_owningMenu = owningMenu;
        m_placeholder = recentFileMenuItem;
        m_placeholder.Visible = false;
        LoadFromRegistry();
    }

    /// <summary>The menu items that show the recent files.</summary>
    public ToolStripItem[] MenuItems
    {
        get { return m_items.ToArray(); }
    }

    protected override void UpdateMenu()
    {
        if (m_owningMenu == null)
            return;
        foreach (ToolStripItem item in m_items)
            m_owningMenu.DropDownItems.Remove(item);
        m_items.Clear();
        int index = m_owningMenu.DropDownItems.IndexOf(m_placeholder);
        for (int i = 0; i < NumEntries; i++)
        {
            ToolStripMenuItem item = CreateItem(i);
            m_owningMenu.DropDownItems.Insert(++index, item);
            m_items.Add(item);
        }
    }
}
