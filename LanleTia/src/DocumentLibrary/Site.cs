using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using LanleTia.DocumentLibrary.Events;
using LanleTia.DocumentLibrary.FileTypes;
using Seagull.Repository;

namespace LanleTia.DocumentLibrary
{
    /// <summary>
    /// A library over a folder of the file system or of the document library (lib:// paths).
    /// Each folder read becomes a SiteData whose files the Filterer keeps and types (FileInfo
    /// "FileType"). For file-system libraries a watcher keeps the folders read, and the folder
    /// tree, up to date; other libraries are read again on each request.
    /// </summary>
    public class Site : ISite
    {
        public enum SortFlags
        {
            ByFileType,
            ByName
        }

        private string _name;
        private string _rootFolder;
        /// <summary>
        /// Keys are paths as passed to GetDataForPath, compared case-insensitively. FindCached
        /// looks them up without a trailing separator.
        /// </summary>
        private Dictionary<string, SiteData> _cache = new Dictionary<string, SiteData>(StringComparer.OrdinalIgnoreCase);
        private FileSystemWatcher _watcher;

        public event FoldersChangedEventHandler FolderChanged;

        public event EventHandler SiteDeleted;

        public Site(string name, string location)
        {
            _name = name;
            _rootFolder = location;
            SortBy = SortFlags.ByName;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Title { get; set; }

        public string RootFolder
        {
            get { return _rootFolder; }
        }

        public Guid SiteId { get; set; }

        public bool IsPublicRootFolder { get; set; }

        public FileTypeFilterer Filterer { get; set; }

        public SortFlags SortBy { get; set; }

        public bool IsDisposed { get; private set; }

        public SiteData GetDataForPath(string path, bool useCache)
        {
            // A disposed site or an empty path gives null, the same as a folder that could not be
            // read.
            if (IsDisposed || string.IsNullOrEmpty(path))
            {
                return null;
            }

            // Read folders are reused only while the watcher keeps them current.
            if (useCache && _watcher != null)
            {
                lock (_cache)
                {
                    SiteData cached;
                    if (_cache.TryGetValue(path, out cached))
                    {
                        return cached;
                    }
                }
            }

            // A fresh read replaces any cached entry even when useCache was false, so later cached
            // reads see it.
            SiteData data = new SiteData(this, path);
            // A null root folder means the path could not be read, and nothing is cached for it.
            if (data.RootFolder == null)
            {
                return null;
            }
            // Filtering happens before the entry is published, so no thread finds unfiltered data
            // in the cache.
            ApplyFilter(data);

            lock (_cache)
            {
                _cache[path] = data;
            }
            return data;
        }

        public void GetDataAsyncForPath(string path, bool useCache, Action<string, SiteDataEventArgs> callback)
        {
            // The callback is later posted to this dispatcher, which puts it on the UI thread
            // whenever an application exists.
            Dispatcher dispatcher = (Application.Current != null) ? Application.Current.Dispatcher : null;
            ThreadPool.QueueUserWorkItem(delegate
            {
                SiteDataEventArgs result;
                try
                {
                    SiteData data = GetDataForPath(path, useCache);
                    // A null result is reported as DirectoryNotFoundException carrying the path.
                    result = (data != null) ? new SiteDataEventArgs(data, null) : new SiteDataEventArgs(null, new DirectoryNotFoundException(path));
                }
                catch (Exception ex)
                {
                    result = new SiteDataEventArgs(null, ex);
                }

                // The read still runs without a callback, which fills the cache.
                if (callback == null)
                {
                    return;
                }
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, callback, path, result);
                }
                else
                {
                    // With no application, the callback runs on the pool thread.
                    callback(path, result);
                }
            });
        }

        public void InitalizeRootPath()
        {
            if (IsDisposed || _watcher != null || string.IsNullOrEmpty(_rootFolder) || _rootFolder.StartsWith("lib://", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!Directory.Exists(_rootFolder))
            {
                return;
            }

            _watcher = new FileSystemWatcher(_rootFolder);
            // Subfolders are watched too, so every cached folder under the root is kept current.
            _watcher.IncludeSubdirectories = true;
            // Only names are watched, for creation, deletion and rename; content changes raise
            // nothing.
            _watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
            _watcher.Created += Watcher_Created;
            _watcher.Deleted += Watcher_Deleted;
            _watcher.Renamed += Watcher_Renamed;
            _watcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            // This is set first, so GetDataForPath and OnFolderChanged return at once from here
            // on, even for watcher events already running.
            IsDisposed = true;
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
            }
            lock (_cache)
            {
                _cache.Clear();
            }
        }

        /// <summary>
        /// Keeps the files the filterer knows, typing each, and types the folders.
        /// </summary>
        internal void ApplyFilter(SiteData data)
        {
            if (Filterer == null || data == null)
            {
                return;
            }

            if (data.RootFolder != null)
            {
                // The root and its subfolders share one folder type, which CreateFolderImage in
                // DocumentItemWorker reads back.
                data.RootFolder.DirectoryInfo["FileType"] = Filterer.FolderFileType;
            }

            // The loop walks a copy, because RemoveFile changes data.Files.
            List<RepositoryFile> files = new List<RepositoryFile>(data.Files);
            foreach (RepositoryFile file in files)
            {
                if (!ApplyFilter(file))
                {
                    data.RemoveFile(file);
                }
            }

            foreach (RepositoryFolder folder in data.Folders)
            {
                folder.DirectoryInfo["FileType"] = Filterer.FolderFileType;
            }
        }

        private bool ApplyFilter(RepositoryFile file)
        {
            // An extension the filterer does not know gives null, and the caller then drops the
            // file.
            FileTypeBase fileType = Filterer.GetFileType(file.Name);
            if (fileType == null)
            {
                return false;
            }
            file.FileInfo["FileType"] = fileType;
            return true;
        }

        #region Change watching

        private SiteData FindCached(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return null;
            }
            lock (_cache)
            {
                SiteData data;
                // For example, "C:\Labels\" and "C:\Labels" find the same entry.
                return _cache.TryGetValue(folderPath.TrimEnd(System.IO.Path.DirectorySeparatorChar), out data) ? data : null;
            }
        }

        /// <summary>
        /// Watcher handlers run on a watcher thread, not the UI thread, so FolderChanged and
        /// SiteDeleted are raised there too.
        /// </summary>
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            AddItem(e.FullPath);
        }

        private void Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            // The path is gone, so the disk cannot tell a file from a folder; the file list is
            // tried first.
            string name = System.IO.Path.GetFileName(e.FullPath);
            SiteData data = FindCached(System.IO.Path.GetDirectoryName(e.FullPath));
            bool removedFile = data != null && data.RemoveFileByName(name);
            if (removedFile)
            {
                return;
            }

            // A path that was no known file is taken for a folder: out of its parent's data, its
            // own data and the tree.
            if (data != null)
            {
                data.RemoveFolderByName(name);
            }
            lock (_cache)
            {
                _cache.Remove(e.FullPath);
            }
            // Deleting the root folder itself turns into SiteDeleted in OnFolderChanged.
            OnFolderChanged(new FoldersChangedEventArgs(LibraryChangeAction.Delete, e.FullPath));
        }

        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            string parent = System.IO.Path.GetDirectoryName(e.FullPath);
            SiteData data = FindCached(parent);
            // After a rename the new path exists, so the disk decides whether it is a folder.
            if (Directory.Exists(e.FullPath))
            {
                // The folder is listed again from the parent to get a RepositoryFolder under its
                // new name.
                RepositoryFolder folder = FindFolder(parent, e.FullPath);
                if (data != null)
                {
                    data.RemoveFolderByName(System.IO.Path.GetFileName(e.OldFullPath));
                    if (folder != null)
                    {
                        data.AddFolder(folder);
                    }
                }
                lock (_cache)
                {
                    // The old path's entry goes; the new path is read fresh on its next request.
                    _cache.Remove(e.OldFullPath);
                }
                if (folder != null)
                {
                    // No Rename event is raised when the new folder cannot be found.
                    OnFolderChanged(new FoldersChangedEventArgs(LibraryChangeAction.Rename, new LocationData(this, folder.FullName, folder), e.OldFullPath));
                }
            }
            else
            {
                if (data != null)
                {
                    // A file rename is a removal plus an add through the filter. A rename to an
                    // unknown extension therefore drops the file, and a rename to a known one adds
                    // it.
                    data.RemoveFileByName(System.IO.Path.GetFileName(e.OldFullPath));
                }
                AddItem(e.FullPath);
            }
        }

        private void AddItem(string fullPath)
        {
            string parent = System.IO.Path.GetDirectoryName(fullPath);
            SiteData data = FindCached(parent);

            // A path already gone again by now is taken as a file; the listing then finds nothing
            // and nothing is added.
            if (Directory.Exists(fullPath))
            {
                RepositoryFolder folder = FindFolder(parent, fullPath);
                if (folder == null)
                {
                    return;
                }
                // The new folder gets the same type that ApplyFilter gives listed folders.
                if (Filterer != null)
                {
                    folder.DirectoryInfo["FileType"] = Filterer.FolderFileType;
                }
                if (data != null)
                {
                    data.AddFolder(folder);
                }
                OnFolderChanged(new FoldersChangedEventArgs(LibraryChangeAction.Add, new LocationData(this, folder.FullName, folder)));
            }
            else if (data != null && Filterer != null)
            {
                Repository repository = RepositoryFactory.CreateInstance(parent);
                if (repository == null)
                {
                    return;
                }
                foreach (RepositoryFile file in repository.GetFiles(System.IO.Path.GetFileName(fullPath)))
                {
                    // Hidden files and files the filterer does not know stay out, as in a full
                    // read.
                    if (!file.Hidden && ApplyFilter(file))
                    {
                        data.AddFile(file);
                    }
                }
            }
        }

        private static RepositoryFolder FindFolder(string parent, string fullPath)
        {
            Repository repository = RepositoryFactory.CreateInstance(parent);
            if (repository == null)
            {
                return null;
            }
            foreach (RepositoryFolder folder in repository.GetFolders())
            {
                // Paths are matched case-insensitively, as the cache keys are.
                if (string.Equals(folder.FullName, fullPath, StringComparison.OrdinalIgnoreCase))
                {
                    return folder;
                }
            }
            return null;
        }

        private void OnFolderChanged(FoldersChangedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            // Deleting the root raises SiteDeleted instead of FolderChanged.
            if (e.ActionType == LibraryChangeAction.Delete && string.Equals(e.FolderName, _rootFolder, StringComparison.OrdinalIgnoreCase))
            {
                // The handler is copied first, so an unsubscribe between the check and the call
                // cannot leave it null.
                EventHandler deleted = SiteDeleted;
                if (deleted != null)
                {
                    deleted(this, EventArgs.Empty);
                }
                return;
            }

            FoldersChangedEventHandler handler = FolderChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
