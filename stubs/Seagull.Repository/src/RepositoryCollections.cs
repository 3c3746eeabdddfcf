// Replacement for the document library client: lists of repository files and folders.
using System;
using System.Collections.ObjectModel;

namespace Seagull.Repository
{
    public class RepositoryFileCollection : ObservableCollection<RepositoryFile>
    {
        public bool ContainsItem(RepositoryFile file)
        {
            return IndexOf(file.FullName) >= 0;
        }

        public bool RemoveItem(RepositoryFile file)
        {
            return RemoveItemByName(file.FullName);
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

    public class RepositoryFolderCollection : ObservableCollection<RepositoryFolder>
    {
        public bool ContainsItem(RepositoryFolder folder)
        {
            return IndexOf(folder.FullName) >= 0;
        }

        public bool RemoveItem(RepositoryFolder folder)
        {
            return RemoveItemByName(folder.FullName);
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
}
