using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LanleTia.Controls.ListEditor.Data;

namespace LanleTia.Controls.ListEditor.Windows
{
    /// <summary>
    /// A list of entries on the left and, on the right, one panel of TypeOfPanelToLoad that edits
    /// the selected entry (its DataContext). Entries can be added, copied, deleted and moved;
    /// GetSettings hands back the edited list.
    /// </summary>
    public partial class ListEditorPanel : UserControl
    {
        private ObservableCollection<IPanelData> m_items = new ObservableCollection<IPanelData>();
        /// <summary>
        /// The loaded copies in their loaded order, kept for HasChanged.
        /// </summary>
        private List<IPanelData> m_loadedItems = new List<IPanelData>();
        private Type m_panelType;
        /// <summary>
        /// Type of the last non-null loaded entry; New creates entries of this type. It is not
        /// reset, so a load without entries keeps the type from an earlier one.
        /// </summary>
        private Type m_dataType;
        private FrameworkElement m_panel;
        /// <summary>
        /// Set by ValidatePanel. Cleared by ClearErrors and LoadSetting.
        /// </summary>
        private bool m_hasErrors;

        public ListEditorPanel()
        {
            InitializeComponent();
            _itemList.ItemsSource = m_items;
            UpdateButtons();
        }

        /// <summary>
        /// When false, two entries with the same display name are an error.
        /// </summary>
        public bool AllowDuplicates { get; set; }

        public bool HasErrors
        {
            get { return m_hasErrors; }
        }

        /// <summary>
        /// True when entries were added, removed or reordered since LoadSetting.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                // References are compared, so edits inside an entry do not count; only adding,
                // copying, deleting and moving do.
                if (m_items.Count != m_loadedItems.Count)
                {
                    return true;
                }
                for (int index = 0; index < m_items.Count; index++)
                {
                    if (!ReferenceEquals(m_items[index], m_loadedItems[index]))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void LoadSetting(ListEditorPanelData data)
        {
            m_items.Clear();
            m_loadedItems.Clear();
            ClearErrors();
            if (data == null)
            {
                return;
            }

            // The panel is created again only when the type changes, so loads of the same type
            // reuse it. A type that is not a FrameworkElement leaves no panel.
            if (data.TypeOfPanelToLoad != m_panelType)
            {
                m_panelType = data.TypeOfPanelToLoad;
                m_panel = (m_panelType == null) ? null : Activator.CreateInstance(m_panelType) as FrameworkElement;
                _panelHost.Content = m_panel;
            }

            // The entries are edited as copies, so that nothing changes until the owner takes
            // them back through GetSettings.
            if (data.PanelCollection != null)
            {
                foreach (IPanelData item in data.PanelCollection)
                {
                    // Null entries are kept in place as null.
                    IPanelData copy = (item == null) ? null : item.Clone();
                    m_items.Add(copy);
                    m_loadedItems.Add(copy);
                    if (copy != null)
                    {
                        m_dataType = copy.GetType();
                    }
                }
            }

            if (m_items.Count > 0)
            {
                // Clamped into range: 7 with three entries selects index 2, and a negative value
                // selects 0.
                _itemList.SelectedIndex = Math.Max(0, Math.Min(data.LastSelectedIndex, m_items.Count - 1));
            }
            // Also runs for an empty list, so the panel is left without data and disabled.
            ShowSelected();
        }

        public ListEditorPanelData GetSettings()
        {
            return new ListEditorPanelData
            {
                TypeOfPanelToLoad = m_panelType,
                PanelCollection = new List<IPanelData>(m_items),
                LastSelectedIndex = Math.Max(0, _itemList.SelectedIndex)
            };
        }

        /// <summary>
        /// Checks every entry: a display name must be given and, unless AllowDuplicates, be
        /// unique. The first fault is shown and selected.
        /// </summary>
        public void ValidatePanel()
        {
            ClearErrors();
            // Case is ignored, so "Box" and "box" count as the same name.
            HashSet<string> names = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            for (int index = 0; index < m_items.Count; index++)
            {
                string name = (m_items[index] == null) ? null : m_items[index].NameToDisplay;
                string error = null;
                if (string.IsNullOrEmpty(name))
                {
                    error = "An entry has no name.";
                }
                else if (!names.Add(name) && !AllowDuplicates)
                {
                    error = string.Format("The name \"{0}\" is used more than once.", name);
                }

                if (error != null)
                {
                    m_hasErrors = true;
                    _errorText.Text = error;
                    _errorText.Visibility = Visibility.Visible;
                    // Selecting the faulty entry brings it into the panel through
                    // SelectionChanged.
                    _itemList.SelectedIndex = index;
                    // Stops at the first fault; later entries are not checked.
                    return;
                }
            }
        }

        public void ClearErrors()
        {
            m_hasErrors = false;
            _errorText.Text = string.Empty;
            _errorText.Visibility = Visibility.Collapsed;
        }

        private void ShowSelected()
        {
            if (m_panel != null)
            {
                // The panel edits the entry in place through its DataContext.
                m_panel.DataContext = _itemList.SelectedItem;
                m_panel.IsEnabled = _itemList.SelectedItem != null;
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            int index = _itemList.SelectedIndex;
            // New needs a data type, which only comes from loaded entries.
            _newButton.IsEnabled = m_dataType != null;
            _copyButton.IsEnabled = index >= 0;
            _deleteButton.IsEnabled = index >= 0;
            _upButton.IsEnabled = index > 0;
            _downButton.IsEnabled = index >= 0 && index < m_items.Count - 1;
        }

        private void AddItem(IPanelData item)
        {
            if (item == null)
            {
                return;
            }
            m_items.Add(item);
            _itemList.SelectedIndex = m_items.Count - 1;
            ShowSelected();
        }

        private void ItemList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowSelected();
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_dataType != null)
            {
                // If the created object is not IPanelData, the cast gives null and AddItem ignores
                // it.
                AddItem(Activator.CreateInstance(m_dataType) as IPanelData);
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            IPanelData selected = _itemList.SelectedItem as IPanelData;
            if (selected != null)
            {
                IPanelData copy = selected.Clone();
                copy.PrepareForPasteOperation();
                AddItem(copy);
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            int index = _itemList.SelectedIndex;
            if (index >= 0)
            {
                m_items.RemoveAt(index);
                // After the last entry is deleted, the new last one is selected. An emptied list
                // gets -1, meaning no selection.
                _itemList.SelectedIndex = Math.Min(index, m_items.Count - 1);
                ShowSelected();
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            int index = _itemList.SelectedIndex;
            if (index > 0)
            {
                m_items.Move(index, index - 1);
                _itemList.SelectedIndex = index - 1;
                ShowSelected();
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            int index = _itemList.SelectedIndex;
            if (index >= 0 && index < m_items.Count - 1)
            {
                m_items.Move(index, index + 1);
                _itemList.SelectedIndex = index + 1;
                ShowSelected();
            }
        }
    }
}
