using System;
using System.IO;
using Seagull.Librarian;

namespace Seagull.Framework.Utility
{
    /// <summary>Folder checks that also know document library folders.</summary>
    public static class SeagullDirectory
    {
        public static bool Exists(string path)
        {
            // Null or empty is false, without a lookup.
            if (String.IsNullOrEmpty(path))
                return false;
            // Library paths are checked at the file-system location they map to.
            if (RepositoryClientSupport.GetPathType(path) == RepositoryClientSupport.PathType.VaultBased)
                return Directory.Exists(LibrarianSupport.Instance.GetFileSystemPath(path));
            return Directory.Exists(path);
        }
    }
}
