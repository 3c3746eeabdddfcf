// Replacement for the document library client: a path that is either a library path
// ("lib://a/b") or a file system path.
using System;

namespace Seagull.Repository
{
    [Serializable]
    public class Path
    {
        private readonly string m_path;

        public Path(string path)
        {
            m_path = Normalize(path ?? String.Empty);
        }

        public override string ToString()
        {
            return m_path;
        }

        public bool Equals(string path)
        {
            return Equals(path, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(string path, StringComparison comparison)
        {
            return path != null && String.Equals(m_path, Normalize(path), comparison);
        }

        public override bool Equals(object obj)
        {
            Path other = obj as Path;
            return other != null && Equals(other.m_path);
        }

        public override int GetHashCode()
        {
            return m_path.ToLowerInvariant().GetHashCode();
        }

        /// <summary>True when this path is the given path or lies below it.</summary>
        public bool Contains(Path path)
        {
            if (path == null)
                return false;
            string root = path.m_path;
            if (!m_path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return false;
            if (m_path.Length == root.Length || root.EndsWith("/") || root.EndsWith("\\"))
                return true;
            char next = m_path[root.Length];
            return next == '/' || next == '\\';
        }

        /// <summary>The folder that holds a path; null for a root.</summary>
        public static string GetDirectory(string path)
        {
            if (String.IsNullOrEmpty(path))
                return null;
            if (LibrarySettings.IsLibraryPath(path))
            {
                string relative = LibrarySettings.Relative(path);
                if (relative.Length == 0)
                    return null;
                int slash = relative.LastIndexOf('/');
                return LibrarySettings.Scheme + (slash < 0 ? String.Empty : relative.Substring(0, slash));
            }
            return System.IO.Path.GetDirectoryName(path.TrimEnd('/', '\\'));
        }

        public static string GetFileName(string path)
        {
            if (String.IsNullOrEmpty(path))
                return path;
            if (LibrarySettings.IsLibraryPath(path))
            {
                string relative = LibrarySettings.Relative(path);
                int slash = relative.LastIndexOf('/');
                return slash < 0 ? relative : relative.Substring(slash + 1);
            }
            return System.IO.Path.GetFileName(path);
        }

        public static string GetPathRoot(string path)
        {
            if (String.IsNullOrEmpty(path))
                return path;
            if (LibrarySettings.IsLibraryPath(path))
                return LibrarySettings.Scheme;
            return System.IO.Path.GetPathRoot(path);
        }

        private static string Normalize(string path)
        {
            if (LibrarySettings.IsLibraryPath(path))
                return LibrarySettings.Scheme + LibrarySettings.Relative(path);
            if (path.Length > 1 && (path.EndsWith("/") || path.EndsWith("\\")) && System.IO.Path.GetPathRoot(path) != path)
                return path.TrimEnd('/', '\\');
            return path;
        }
    }
}
