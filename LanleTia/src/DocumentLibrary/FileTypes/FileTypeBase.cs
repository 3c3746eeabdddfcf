using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml;
using LanleTia.Commands;
using LanleTia.Controls.LabelBrowser.Core;
using LanleTia.DocumentLibrary.Utils;
using Seagull.Repository;

namespace LanleTia.DocumentLibrary.FileTypes
{
    /// <summary>
    /// A kind of document the browser shows: its extension, its images, the texts of its tool
    /// tip and the command a click runs.
    /// </summary>
    public abstract class FileTypeBase
    {
        private object _defaultImage;

        /// <summary>
        /// The extension with its dot (".btw"); "*" for folders.
        /// </summary>
        public string Extension { get; set; }

        public DefaultImage DefaultImage
        {
            get { return _defaultImage as DefaultImage; }
            set { _defaultImage = value; }
        }

        public int ImageCreateSize { get; set; }

        public int ImageDecodeSize { get; set; }

        public bool IsDirectory { get; set; }

        /// <summary>
        /// The place of the type when the browser sorts by type.
        /// </summary>
        public virtual int SortOrder
        {
            get { return 0; }
        }

        public ICommand ExecuteCommand { get; set; }

        public string StringDescription { get; set; }

        public string StringDateModified { get; set; }

        public string StringFileSize { get; set; }

        /// <summary>
        /// True when the file name has this type's extension.
        /// </summary>
        public virtual bool Matches(string fileName)
        {
            return !IsDirectory && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(Extension)
                && fileName.EndsWith(Extension, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The document's preview, or the default image (usingDefaultImage) when there is none;
        /// a failure is handed back in exception.
        /// </summary>
        public virtual BitmapSource CreateImage(string fullPath, out bool usingDefaultImage, out Exception exception)
        {
            exception = null;
            try
            {
                RepositoryFile file = FindFile(fullPath);
                BitmapSource preview = (file == null) ? null : RepositoryHelper.GetRepositoryFilePreviewImage(file);
                if (preview != null)
                {
                    usingDefaultImage = false;
                    return preview;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            usingDefaultImage = true;
            return DefaultImage;
        }

        /// <summary>
        /// The document's comment: the first XML comment of a local file, or empty.
        /// </summary>
        public virtual string CreateComment(string fullPath, out Exception exception)
        {
            exception = null;
            try
            {
                if (!File.Exists(fullPath))
                {
                    return string.Empty;
                }

                using (XmlReader reader = XmlReader.Create(fullPath))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Comment)
                        {
                            return reader.Value.Trim();
                        }
                        if (reader.NodeType == XmlNodeType.Element && reader.Depth > 1)
                        {
                            break;
                        }
                    }
                }
            }
            catch (XmlException)
            {
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return string.Empty;
        }

        /// <summary>
        /// The command that opens a document of this type.
        /// </summary>
        public virtual ICommand GetExecuteCommand(string fullName)
        {
            return ExecuteCommand;
        }

        /// <summary>
        /// The library's file for a full path, or null.
        /// </summary>
        protected static RepositoryFile FindFile(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return null;
            }

            Repository repository = RepositoryFactory.CreateInstance(Seagull.Repository.Path.GetDirectory(fullPath));
            if (repository == null)
            {
                return null;
            }
            foreach (RepositoryFile file in repository.GetFiles())
            {
                if (string.Equals(file.FullName, fullPath, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }
    }
}
