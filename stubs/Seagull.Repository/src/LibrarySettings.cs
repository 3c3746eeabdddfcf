// Replacement for the document library server: the local folder that holds the library. A
// path "lib://a/b.btw" is the file a/b.btw in that folder. The folder comes from the environment
// variable LIBRARY_STANDIN_FOLDER, else the appSetting "DocumentLibraryStandIn.Folder", else a
// folder in the temp folder. The library's own bookkeeping (revisions, check-outs, publishing)
// is kept in the file ".library.xml" in that folder; working copies of checked-out files are
// kept in the folder "DocumentLibraryStandIn.WorkFolder" / LIBRARY_STANDIN_WORKFOLDER.
using System;
using System.Configuration;
using System.IO;

namespace Seagull.Repository
{
    internal static class LibrarySettings
    {
        public const string Scheme = "lib://";
        public const string FolderKey = "DocumentLibraryStandIn.Folder";
        public const string FolderVariable = "LIBRARY_STANDIN_FOLDER";
        public const string WorkFolderKey = "DocumentLibraryStandIn.WorkFolder";
        public const string WorkFolderVariable = "LIBRARY_STANDIN_WORKFOLDER";
        public const string StateFileName = ".library.xml";

        private static string Get(string variable, string key)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            if (String.IsNullOrEmpty(value))
            {
                try
                {
                    value = ConfigurationManager.AppSettings[key];
                }
                catch (ConfigurationErrorsException)
                {
                    value = null;
                }
            }
            return String.IsNullOrEmpty(value) ? null : value;
        }

        public static string LibraryFolder
        {
            get
            {
                string folder = Get(FolderVariable, FolderKey) ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DocumentLibraryStandIn" + System.IO.Path.DirectorySeparatorChar + "Library");
                folder = System.IO.Path.GetFullPath(folder);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string WorkFolder
        {
            get
            {
                string folder = Get(WorkFolderVariable, WorkFolderKey) ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DocumentLibraryStandIn" + System.IO.Path.DirectorySeparatorChar + "Work");
                folder = System.IO.Path.GetFullPath(folder);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static bool IsLibraryPath(string path)
        {
            return path != null && path.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>"lib://a/b" gives "a/b"; the root gives "".</summary>
        public static string Relative(string libraryPath)
        {
            return libraryPath.Substring(Scheme.Length).Replace('\\', '/').Trim('/');
        }

        /// <summary>The file system path of a library path, in the library folder.</summary>
        public static string ToLocal(string libraryPath)
        {
            string relative = Relative(libraryPath);
            if (relative.Length == 0)
                return LibraryFolder;
            string local = System.IO.Path.GetFullPath(System.IO.Path.Combine(LibraryFolder, relative.Replace('/', System.IO.Path.DirectorySeparatorChar)));
            if (!local.StartsWith(LibraryFolder, StringComparison.Ordinal))
                throw new ArgumentException(String.Format("'{0}' leaves the library.", libraryPath));
            return local;
        }

        /// <summary>The library path of a file in the library folder, or null for another file.</summary>
        public static string FromLocal(string localPath)
        {
            string full = System.IO.Path.GetFullPath(localPath);
            string root = LibraryFolder;
            if (full == root)
                return Scheme;
            if (!full.StartsWith(root + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal))
                return null;
            return Scheme + full.Substring(root.Length + 1).Replace(System.IO.Path.DirectorySeparatorChar, '/');
        }

        /// <summary>The working copy of a library path, in the work folder.</summary>
        public static string ToWorkCopy(string libraryPath)
        {
            return System.IO.Path.Combine(WorkFolder, Relative(libraryPath).Replace('/', System.IO.Path.DirectorySeparatorChar));
        }

        /// <summary>The library path of a working copy, or null for another file.</summary>
        public static string FromWorkCopy(string localPath)
        {
            string full = System.IO.Path.GetFullPath(localPath);
            string root = WorkFolder;
            if (!full.StartsWith(root + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal))
                return null;
            return Scheme + full.Substring(root.Length + 1).Replace(System.IO.Path.DirectorySeparatorChar, '/');
        }
    }
}
