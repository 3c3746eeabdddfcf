// Replacement for the document library client: a repository is one folder, either a local
// folder ("C:\...", "/...", "file:///...") or a library folder ("lib://..."), listed without
// its subfolders' contents.
using System;
using System.IO;

namespace Seagull.Repository
{
    public class Repository
    {
        private readonly string m_location;
        private readonly string m_localFolder;

        internal Repository(string location, string localFolder)
        {
            m_location = location;
            m_localFolder = localFolder;
        }

        public RepositoryFolder RootFolder
        {
            get { return new RepositoryFolder(m_location, m_localFolder); }
        }

        /// <summary>True when a file or folder exists at the path.</summary>
        public static bool Exists(string path)
        {
            string local = RepositoryFactory.ToLocal(path);
            return local != null && (File.Exists(local) || Directory.Exists(local));
        }

        public RepositoryFileCollection GetFiles()
        {
            return GetFiles("*");
        }

        public RepositoryFileCollection GetFiles(string pattern)
        {
            RepositoryFileCollection files = new RepositoryFileCollection();
            foreach (string file in Directory.GetFiles(m_localFolder, pattern))
            {
                if (System.IO.Path.GetFileName(file) == LibrarySettings.StateFileName && LibrarySettings.IsLibraryPath(m_location))
                    continue;
                files.Add(new RepositoryFile(Combine(System.IO.Path.GetFileName(file)), file));
            }
            return files;
        }

        public RepositoryFolderCollection GetFolders()
        {
            RepositoryFolderCollection folders = new RepositoryFolderCollection();
            foreach (string folder in Directory.GetDirectories(m_localFolder))
                folders.Add(new RepositoryFolder(Combine(System.IO.Path.GetFileName(folder)), folder));
            return folders;
        }

        private string Combine(string name)
        {
            if (LibrarySettings.IsLibraryPath(m_location))
            {
                string relative = LibrarySettings.Relative(m_location);
                return LibrarySettings.Scheme + (relative.Length == 0 ? name : relative + "/" + name);
            }
            return System.IO.Path.Combine(m_localFolder, name);
        }
    }

    public static class RepositoryFactory
    {
        /// <summary>The repository of a folder; null when the folder doesn't exist.</summary>
        public static Repository CreateInstance(string location)
        {
            if (String.IsNullOrEmpty(location))
                return null;
            string local = ToLocal(location);
            if (local == null || !Directory.Exists(local))
                return null;
            string name = LibrarySettings.IsLibraryPath(location) ? LibrarySettings.Scheme + LibrarySettings.Relative(location) : local;
            return new Repository(name, local);
        }

        /// <summary>The file system path of a library path, a file URI or a file system path.</summary>
        internal static string ToLocal(string location)
        {
            if (String.IsNullOrEmpty(location))
                return null;
            if (LibrarySettings.IsLibraryPath(location))
                return LibrarySettings.ToLocal(location);
            if (location.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string rest = Uri.UnescapeDataString(location.Substring(5)).TrimStart('/');
                if (rest.Length >= 2 && rest[1] == ':')
                    return System.IO.Path.GetFullPath(rest);
                return System.IO.Path.GetFullPath("/" + rest);
            }
            return System.IO.Path.GetFullPath(location);
        }
    }
}
