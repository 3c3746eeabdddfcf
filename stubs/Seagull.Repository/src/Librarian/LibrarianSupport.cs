// Replacement for the document library client's support layer: library files are edited in a
// working copy (LibrarySettings.WorkFolder), checked out to the current user, and submitted back
// into the library folder as the current or a new revision.
using System;
using System.IO;
using Seagull.Repository;

namespace Seagull.Librarian
{
    /// <summary>How a working copy goes back into the library.</summary>
    public enum SubmitType
    {
        /// <summary>Replaces the current revision; the file stays checked out.</summary>
        ExistingVersion,
        /// <summary>Adds a new revision and checks the file in.</summary>
        CheckIn,
        /// <summary>Adds a new revision; the file stays checked out.</summary>
        NewVersion
    }

    public class LibrarianSupport
    {
        private static readonly LibrarianSupport s_instance = new LibrarianSupport();

        private LibrarianSupport()
        {
        }

        public static LibrarianSupport Instance
        {
            get { return s_instance; }
        }

        private static string User
        {
            get { return Environment.UserDomainName + "\\" + Environment.UserName; }
        }

        /// <summary>The library path of a library file or of its working copy; other paths unchanged.</summary>
        public string GetFileName(string path)
        {
            if (String.IsNullOrEmpty(path) || LibrarySettings.IsLibraryPath(path))
                return path;
            return LibrarySettings.FromWorkCopy(path) ?? LibrarySettings.FromLocal(path) ?? path;
        }

        /// <summary>The path to show the user: the library path for library files.</summary>
        public string GetDisplayPath(string path)
        {
            return GetFileName(path);
        }

        /// <summary>The file system path to read or write; for a library file, its working copy.</summary>
        public string GetFileSystemPath(string path)
        {
            return GetFileSystemPath(path, true, true, false);
        }

        /// <summary>The file system path of a library file's working copy. getLatest copies the
        /// library's file into it, unless the working copy is checked out and overwriteLocal is
        /// false; createFolder makes the working copy's folder.</summary>
        public string GetFileSystemPath(string path, bool getLatest, bool createFolder, bool overwriteLocal)
        {
            string name = GetFileName(path);
            if (!LibrarySettings.IsLibraryPath(name))
                return path;
            string workCopy = LibrarySettings.ToWorkCopy(name);
            if (createFolder)
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(workCopy));
            string libraryFile = LibrarySettings.ToLocal(name);
            if (getLatest && File.Exists(libraryFile))
            {
                bool keepLocal = File.Exists(workCopy) && IsCheckedOut(name) && !overwriteLocal;
                if (!keepLocal)
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(workCopy));
                    File.Copy(libraryFile, workCopy, true);
                }
            }
            return workCopy;
        }

        public bool Exists(string path)
        {
            string name = GetFileName(path);
            if (LibrarySettings.IsLibraryPath(name))
                return File.Exists(LibrarySettings.ToLocal(name));
            return File.Exists(path);
        }

        /// <summary>True when the current user has the library file checked out.</summary>
        public bool IsCheckedOut(string path)
        {
            string name = GetFileName(path);
            if (!LibrarySettings.IsLibraryPath(name))
                return false;
            return String.Equals(LibraryState.Get(name).CheckedOutBy, User, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Checks a library file out to the current user unless it is already; false when
        /// another user has it. Other files need no check-out.</summary>
        public bool CheckOutIfNeeded(string path, IntPtr owner, out bool uiDisplayed)
        {
            uiDisplayed = false;
            string name = GetFileName(path);
            if (!LibrarySettings.IsLibraryPath(name) || !File.Exists(LibrarySettings.ToLocal(name)))
                return true;
            bool ok = false;
            LibraryState.Update(name, state =>
            {
                if (state.CheckedOutBy == null || String.Equals(state.CheckedOutBy, User, StringComparison.OrdinalIgnoreCase))
                {
                    state.CheckedOutBy = User;
                    ok = true;
                }
            });
            return ok;
        }

        /// <summary>Gives up the current user's check-out of a library file.</summary>
        public void Release(string path)
        {
            string name = GetFileName(path);
            if (!LibrarySettings.IsLibraryPath(name) || !IsCheckedOut(name))
                return;
            LibraryState.Update(name, state => state.CheckedOutBy = null);
        }

        /// <summary>Checks a library file name: it must name a file in the library, and the
        /// name is given back in the library's own form. False for a name the library can't hold.</summary>
        public bool ValidateCurrentProperties(ref string path, bool showUi)
        {
            string name = GetFileName(path);
            if (!LibrarySettings.IsLibraryPath(name))
                return true;
            string relative = LibrarySettings.Relative(name);
            if (relative.Length == 0 || relative.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0
                || System.IO.Path.GetFileName(relative) == LibrarySettings.StateFileName)
                return false;
            try
            {
                LibrarySettings.ToLocal(name);
            }
            catch (ArgumentException)
            {
                return false;
            }
            path = LibrarySettings.Scheme + relative;
            return true;
        }

        /// <summary>Copies a working copy into the library. False when another user has the file
        /// checked out. isNewVersion tells whether a new revision (or a new file) was made.</summary>
        public bool Submit(string path, string fileSystemPath, IntPtr owner, SubmitType submitType, ref bool isNewVersion)
        {
            string name = GetFileName(path);
            if (!LibrarySettings.IsLibraryPath(name))
                return false;
            string libraryFile = LibrarySettings.ToLocal(name);
            bool isNewFile = !File.Exists(libraryFile);
            LibraryFileState current = LibraryState.Get(name);
            if (current.CheckedOutBy != null && !String.Equals(current.CheckedOutBy, User, StringComparison.OrdinalIgnoreCase))
                return false;

            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(libraryFile));
            if (!String.Equals(System.IO.Path.GetFullPath(fileSystemPath), libraryFile, StringComparison.Ordinal))
                File.Copy(fileSystemPath, libraryFile, true);

            bool newRevision = !isNewFile && submitType != SubmitType.ExistingVersion;
            LibraryState.Update(name, state =>
            {
                if (newRevision)
                    state.Revision++;
                state.CheckedOutBy = submitType == SubmitType.CheckIn ? null : User;
            });
            isNewVersion = isNewFile || newRevision;
            return true;
        }
    }

    /// <summary>What kind of path a file name is.</summary>
    public static class RepositoryClientSupport
    {
        public enum PathType
        {
            /// <summary>A URI of another kind, such as file:///.</summary>
            Absolute,
            /// <summary>A shortcut (.lnk) to a file.</summary>
            Shortcut,
            /// <summary>A document library path (lib://).</summary>
            VaultBased,
            /// <summary>A file system path.</summary>
            Local
        }

        public static PathType GetPathType(string path)
        {
            if (LibrarySettings.IsLibraryPath(path))
                return PathType.VaultBased;
            if (path != null && path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                return PathType.Shortcut;
            if (path != null && path.IndexOf("://", StringComparison.Ordinal) > 1)
                return PathType.Absolute;
            return PathType.Local;
        }
    }
}
