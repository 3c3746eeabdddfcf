using System;
using System.Windows;
using System.Windows.Media.Imaging;
using LanleTia.Controls.FolderNavigator.Support;
using LanleTia.Controls.LabelBrowser;
using LanleTia.DocumentLibrary.FileTypes;
using Seagull.Framework.Logging;
using Seagull.Repository;

namespace LanleTia.DocumentLibrary
{
    /// <summary>
    /// Loads the preview image and comment of a browser item or folder node (on a pool thread)
    /// through its file type, and hands them to the item on the UI thread.
    /// </summary>
    public static class DocumentItemWorker
    {
        /// <summary>
        /// WaitCallback shape: state is an IBrowserItem or an IFolderNode.
        /// </summary>
        public static void GetPreviewAndComment(object state)
        {
            try
            {
                // A browser item is tried first, so a state that is both kinds is loaded only as a
                // browser item.
                BrowserItemBase browserItem = state as BrowserItemBase;
                if (browserItem != null)
                {
                    LoadBrowserItem(browserItem);
                    return;
                }

                IFolderNode folderNode = state as IFolderNode;
                if (folderNode != null)
                {
                    LoadFolderNode(folderNode);
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged and dropped here, because an unhandled exception on a
                // pool thread ends the process.
                Log.Error("Loading a preview failed", ex);
            }
        }

        private static void LoadBrowserItem(BrowserItemBase item)
        {
            RepositoryFile file = item.Data as RepositoryFile;
            if (file != null)
            {
                // A file without a "FileType" property gets neither image nor comment.
                FileTypeBase fileType = (file.FileInfo == null) ? null : file.FileInfo.GetPropertyValue<FileTypeBase>("FileType");
                if (fileType == null)
                {
                    return;
                }

                bool usingDefaultImage;
                Exception imageException;
                Exception commentException;
                BitmapSource image = fileType.CreateImage(file.FullName, out usingDefaultImage, out imageException);
                string comment = fileType.CreateComment(file.FullName, out commentException);
                // The image is made on this pool thread and used on the UI thread; only a frozen
                // image may cross threads.
                Freeze(image);
                OnUiThread(delegate
                {
                    // A null image keeps the item's current image, while the comment is set even
                    // when null.
                    if (image != null)
                    {
                        item.Image = image;
                    }
                    item.Comment = comment;
                });
                return;
            }

            RepositoryFolder folder = item.Data as RepositoryFolder;
            ISite site = item.Data as ISite;
            // A site item shows the image of its root folder, read through the site with the cache
            // allowed.
            if (folder == null && site != null)
            {
                SiteData data = site.GetDataForPath(site.RootFolder, true);
                folder = (data == null) ? null : data.RootFolder;
            }
            BitmapSource folderImage = CreateFolderImage(folder);
            if (folderImage != null)
            {
                OnUiThread(delegate { item.Image = folderImage; });
            }
        }

        private static void LoadFolderNode(IFolderNode node)
        {
            LocationData location = node.Data as LocationData;
            RepositoryFolder folder = (location != null) ? location.Folder : node.Data as RepositoryFolder;
            BitmapSource image = CreateFolderImage(folder);
            if (image != null)
            {
                OnUiThread(delegate
                {
                    node.Image = image;
                    // The default image flag is cleared only when a real image was made.
                    node.UseDefaultImage = false;
                });
            }
        }

        /// <summary>
        /// The folder's image from its file type (FileInfo "FileType"), or null.
        /// </summary>
        private static BitmapSource CreateFolderImage(RepositoryFolder folder)
        {
            if (folder == null || folder.DirectoryInfo == null)
            {
                return null;
            }
            FileTypeBase fileType = folder.DirectoryInfo.GetPropertyValue<FileTypeBase>("FileType");
            if (fileType == null)
            {
                return null;
            }

            bool usingDefaultImage;
            Exception exception;
            BitmapSource image = fileType.CreateImage(folder.FullName, out usingDefaultImage, out exception);
            Freeze(image);
            return image;
        }

        private static void Freeze(BitmapSource image)
        {
            // Freeze throws when CanFreeze is false, so such an image is passed on unfrozen.
            if (image != null && !image.IsFrozen && image.CanFreeze)
            {
                image.Freeze();
            }
        }

        private static void OnUiThread(Action action)
        {
            // With no application, or when already on the UI thread, the action runs inline.
            // Otherwise BeginInvoke queues it and returns, so the pool thread does not wait.
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }
    }
}
