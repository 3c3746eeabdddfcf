/*
 * Represents a repository file for display. The constructor derives a display name from the file
 * path, takes the last write time from the file's info when present, and builds a thumbnail path
 * inside a given folder. SaveThumbnail renders the file's preview to that path as a PNG. CompareTo
 * orders documents by display name, so a list of them can be sorted by name.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Seagull.Repository;
using Path = System.IO.Path;

public class WPSDocument : IComparable<WPSDocument>
{
    #region Private Fields

    private RepositoryFile m_repositoryFile;
    private string m_displayName;
    private string m_thumbnailFileName;
    private DateTime m_lastWriteTime;

    #endregion
    #region Public Properties

    public RepositoryFile RepositoryFile
    {
        get { return m_repositoryFile; }
        set { m_repositoryFile = value; }
    }
    public string DisplayName
    {
        get { return m_displayName; }
        set { m_displayName = value; }
    }
    public string ThumbnailFileName
    {
        get { return m_thumbnailFileName; }
        set { m_thumbnailFileName = value; }
    }
    public DateTime LastWriteTime
    {
        get { return m_lastWriteTime; }
        set { m_lastWriteTime = value; }
    }

    #endregion
    #region Constructors

    public WPSDocument(RepositoryFile file, string thumbnailPath, Config.RepositoryType repositoryType)
    {
        m_repositoryFile = file;

        // Forward slashes become backslashes so that the single backslash search below handles
        // both separator styles.
        string displayName = file.FullName.Replace('/', '\\');

        // Example: Labels/Shipping/Box.v2.btw becomes Labels\Shipping\Box.v2 and then Box.v2; only
        // the last extension is removed.
        int dotPos = displayName.LastIndexOf('.');
        // A dot at position 0 is not removed, so a name such as .hidden keeps its leading dot.
        if (dotPos > 0)
            displayName = displayName.Remove(dotPos);

        int slashPos = displayName.LastIndexOf('\\');
        if (slashPos > 0)
            displayName = displayName.Substring(slashPos + 1);

        m_displayName = displayName;

        // Without a LastWriteTime entry the current time is used, so such a document appears
        // freshly modified.
        if (file.FileInfo.ContainsKey("LastWriteTime"))
            m_lastWriteTime = Convert.ToDateTime(file.FileInfo["LastWriteTime"]);
        else
            m_lastWriteTime = DateTime.Now;

        m_thumbnailFileName = this.GenerateThumbnailFileName(thumbnailPath, repositoryType);
    }

    #endregion
    #region Private Methods

    private string GenerateThumbnailFileName(string path, Config.RepositoryType repositoryType)
    {
        string modifier = string.Empty;
        // Other repository types get no prefix; the prefixes keep thumbnails of same-named
        // documents from the two repository kinds apart.
        switch (repositoryType)
        {
            case Config.RepositoryType.Librarian: modifier = "lib_"; break;
            case Config.RepositoryType.SystemFile: modifier = "file_"; break;
        }

        string fileName = Path.Combine(path, modifier + m_displayName + ".png");
        if (fileName.Contains("%")) fileName = fileName.Replace("%", "@per@");
        if (fileName.Contains("&")) fileName = fileName.Replace("&", "@amp@");
        if (fileName.Contains("+")) fileName = fileName.Replace("+", "@pls@");
        if (fileName.Contains("..")) fileName = fileName.Replace("..", "@und@");

        return fileName;
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Returns true without rendering when the file exists and overwrite is false. The size is used
    /// only when both dimensions are given; otherwise the GetPreview call without a size is used.
    /// Any exception, including a failed save, yields false.
    /// </summary>
    public bool SaveThumbnail(bool overwrite, int? sizeWidth, int? sizeHeight)
    {
        try
        {
            if (!overwrite && File.Exists(m_thumbnailFileName))
                return true;

            Color transparent = Color.Transparent;

            Image thumbnail = null;

            if (sizeWidth.HasValue && sizeHeight.HasValue)
                thumbnail = m_repositoryFile.GetPreview(new Size(sizeWidth.Value, sizeHeight.Value), transparent);
            else
                thumbnail = m_repositoryFile.GetPreview(transparent);

            if (thumbnail == null)
                return false;

            thumbnail.Save(m_thumbnailFileName, ImageFormat.Png);
            thumbnail.Dispose();

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Uses the GetPreview call without a size.
    /// </summary>
    public bool SaveThumbnail(bool overwrite)
    {
        return SaveThumbnail(overwrite, null, null);
    }

    #endregion
    #region IComparable<WPSDocument> Members

    /// <summary>
    /// A null other sorts before this document.
    /// </summary>
    public int CompareTo(WPSDocument other)
    {
        if (other == null)
            return 1;

        return this.DisplayName.CompareTo(other.DisplayName);
    }

    #endregion
}
