using System.IO;

namespace LanleTia.Library.Helpers
{
    /// <summary>
    /// Tells whether the current user may write to a file.
    /// </summary>
    public class FileSecurityRights
    {
        private string m_path;

        public FileSecurityRights(string path)
        {
            m_path = path;
        }

        /// <summary>
        /// True when the existing file can be opened for writing. The file is opened and closed
        /// without changing it; a missing file or a refused open gives false.
        /// </summary>
        public bool CanWrite()
        {
            if (string.IsNullOrEmpty(m_path) || !File.Exists(m_path))
            {
                return false;
            }

            try
            {
                using (new FileStream(m_path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    return true;
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
