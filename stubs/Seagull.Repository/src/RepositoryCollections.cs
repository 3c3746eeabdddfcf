// Replacement for the document library client: lists of repository files and folders.
using System;
using System.Collections.ObjectModel;

namespace Seagull.Repository
{
    public class RepositoryItemCollection<T> : ObservableCollection<T> where T : RepositoryItem
    {
        public bool ContainsItem(T item)
        {
            return IndexOf(item.FullName) >= 0;
        }

        public bool RemoveItem(T item)
        {
            return RemoveItemByName(item.FullName);
        }

        /// <summary>Removes the item with that full name, or else with that name.</summary>
        public bool RemoveItemByName(string name)
        {
            int index = IndexOf(name);
            if (index < 0)
            {
                for (int i = 0; i < Count && index < 0; i++)
                {
                    if (String.Equals(this[i].Name, name, StringComparison.OrdinalIgnoreCase))
                        index = i;
                }
            }
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        private int IndexOf(string fullName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (String.Equals(this[i].FullName, fullName, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }

    public class RepositoryFileCollection : RepositoryItemCollection<RepositoryFile>
    {
    }

    public class RepositoryFolderCollection : RepositoryItemCollection<RepositoryFolder>
    {
    }
}
