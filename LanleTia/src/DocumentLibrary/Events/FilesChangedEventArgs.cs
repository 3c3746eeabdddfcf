using System;
using Seagull.Repository;

namespace LanleTia.DocumentLibrary.Events
{
    public delegate void FilesChangedEventHandler(object sender, FilesChangedEventArgs e);

    public delegate void FoldersChangedEventHandler(object sender, FoldersChangedEventArgs e);

    /// <summary>
    /// A file added to or removed from a folder's data.
    /// </summary>
    public class FilesChangedEventArgs : EventArgs
    {
        public FilesChangedEventArgs(LibraryChangeAction actionType, RepositoryFile file)
        {
            ActionType = actionType;
            File = file;
            // The name-only constructor leaves File null, so handlers that need the name must read
            // FileName rather than File.
            FileName = (file == null) ? null : file.Name;
        }

        public FilesChangedEventArgs(LibraryChangeAction actionType, string fileName)
        {
            ActionType = actionType;
            FileName = fileName;
        }

        public LibraryChangeAction ActionType { get; private set; }

        public RepositoryFile File { get; private set; }

        public string FileName { get; private set; }
    }
}
