using System;
using LanleTia.DocumentLibrary.Events;

namespace LanleTia.DocumentLibrary
{
    /// <summary>
    /// A document library shown by the browser: a root location whose folders are read into
    /// SiteData, with change notices for its folders.
    /// </summary>
    public interface ISite : IDisposable
    {
        string Name { get; }

        string Title { get; set; }

        string RootFolder { get; }

        Guid SiteId { get; set; }

        event FoldersChangedEventHandler FolderChanged;

        event EventHandler SiteDeleted;

        /// <summary>
        /// Reads the folder's contents; null when it can't be read.
        /// </summary>
        SiteData GetDataForPath(string path, bool useCache);

        /// <summary>
        /// Reads the folder's contents in the background and hands them to the callback on the
        /// calling UI thread.
        /// </summary>
        void GetDataAsyncForPath(string path, bool useCache, Action<string, SiteDataEventArgs> callback);

        /// <summary>
        /// Prepares the root folder: reads it and starts watching it for changes.
        /// </summary>
        void InitalizeRootPath();
    }
}
