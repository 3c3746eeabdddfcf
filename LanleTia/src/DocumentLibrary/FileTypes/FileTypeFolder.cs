using System;
using LanleTia.Controls.LabelBrowser.Core;
using System.Windows.Media.Imaging;

namespace LanleTia.DocumentLibrary.FileTypes
{
    /// <summary>
    /// FileType for folders. This creates the well-known folder image.
    /// </summary>
    public class FileTypeFolder : FileTypeBase
    {
        /// <summary>
        /// Creates the default instance of the folder data, instantiating the folder image.
        /// </summary>
        public FileTypeFolder()
        {
            // "*" stands for directories, because folders have no real extension.
            this.Extension = "*";
            this.DefaultImage = DefaultImage.GetInstance("LanleTia.Controls.LabelBrowser.Icons.Folder.png");
            
            // Folder images are never decoded from a file, since CreateImage always returns the
            // shared default image.
            this.ImageCreateSize = 400;
            this.ImageDecodeSize = 85;
            this.IsDirectory = true;
        }

        /// <summary>
        /// Gets the sort order for the file type.
        /// </summary>
        public override int SortOrder
        {
            // Returns 1 as this type's position in the browser sort.
            get { return 1; }
        }

        /// <summary>
        /// Returns the default folder image.
        /// </summary>
        public override BitmapSource CreateImage(string fullPath, out bool usingDefaultImage, out Exception exception)
        {
            // Every folder reports the default image and no exception.
            usingDefaultImage = true;
            exception = null;
            return this.DefaultImage;
        }

        /// <summary>
        /// Returns alwys empty string.
        /// </summary> 
        public override string CreateComment(string fullPath, out Exception exception)
        {
            exception = null;
            return String.Empty;
        }
    }
}
