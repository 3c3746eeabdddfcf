// Replacement for the document library client: the files and folders of a repository, which
// is a local folder or a folder of the document library (see LibrarySettings).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Seagull.Repository
{
    /// <summary>Named properties of a repository item ("FullName", "LastWriteTime", "Revision", ...).
    /// Callers may add their own.</summary>
    [Serializable]
    public class RepositoryItemInfo : Dictionary<string, object>
    {
        public RepositoryItemInfo()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected RepositoryItemInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public T GetPropertyValue<T>(string name)
        {
            object value;
            if (!TryGetValue(name, out value) || value == null)
                return default(T);
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public abstract class RepositoryItem
    {
        private readonly string m_fullName;
        private readonly string m_localPath;

        internal RepositoryItem(string fullName, string localPath)
        {
            m_fullName = fullName;
            m_localPath = localPath;
        }

        public string Name
        {
            get { return Path.GetFileName(m_fullName.TrimEnd('/', '\\')); }
        }

        /// <summary>"lib://..." for a library item, else the file system path.</summary>
        public string FullName
        {
            get { return m_fullName; }
        }

        internal string LocalPath
        {
            get { return m_localPath; }
        }

        internal bool IsLibraryItem
        {
            get { return LibrarySettings.IsLibraryPath(m_fullName); }
        }

        public override string ToString()
        {
            return m_fullName;
        }

        internal void Fill(RepositoryItemInfo info, FileSystemInfo fileSystemInfo)
        {
            info["FullName"] = m_fullName;
            if (fileSystemInfo.Exists)
            {
                info["LastWriteTime"] = fileSystemInfo.LastWriteTime;
                info["LastWriteTimeUtc"] = fileSystemInfo.LastWriteTimeUtc;
                info["ModifiedTime"] = fileSystemInfo.LastWriteTime;
                info["CreationTime"] = fileSystemInfo.CreationTime;
            }
        }
    }

    public class RepositoryFile : RepositoryItem
    {
        /// <summary>The size of a preview when none is asked.</summary>
        private static readonly Size DefaultPreviewSize = new Size(128, 128);
        private readonly RepositoryItemInfo m_info = new RepositoryItemInfo();

        internal RepositoryFile(string fullName, string localPath)
            : base(fullName, localPath)
        {
            FileInfo file = new FileInfo(localPath);
            Fill(m_info, file);
            if (file.Exists)
                m_info["Length"] = file.Length;
            if (IsLibraryItem)
            {
                LibraryFileState state = LibraryState.Get(fullName);
                m_info["Revision"] = state.Revision;
                m_info["IsPublished"] = state.Published;
                m_info["CheckedOutBy"] = state.CheckedOutBy;
            }
        }

        public bool Exists
        {
            get { return File.Exists(LocalPath); }
        }

        public bool Hidden
        {
            get
            {
                if (Name.StartsWith("."))
                    return true;
                return File.Exists(LocalPath) && (File.GetAttributes(LocalPath) & FileAttributes.Hidden) != 0;
            }
        }

        public RepositoryItemInfo FileInfo
        {
            get { return m_info; }
        }

        /// <summary>The file's preview; the replacement's previews are blank images.</summary>
        public Image GetPreview()
        {
            return GetPreview(DefaultPreviewSize, Color.White);
        }

        public Image GetPreview(Color background)
        {
            return GetPreview(DefaultPreviewSize, background);
        }

        public Image GetPreview(Size size, Color background)
        {
            if (!Exists)
                throw new FileNotFoundException(String.Format("'{0}' was not found.", FullName), FullName);
            Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.Clear(background);
            return bitmap;
        }
    }

    public class RepositoryFolder : RepositoryItem
    {
        private readonly RepositoryItemInfo m_info = new RepositoryItemInfo();

        internal RepositoryFolder(string fullName, string localPath)
            : base(fullName, localPath)
        {
            Fill(m_info, new DirectoryInfo(localPath));
        }

        public RepositoryItemInfo DirectoryInfo
        {
            get { return m_info; }
        }
    }
}
