/*
 * Decides whether a file path can be written to by combining the file's read-only attribute with a
 * write-rights check from a library helper.
 */
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace LanleTia.Support
{
    public static class SystemSupport
    {
        /// <summary>
        /// Returns true if the file can be saved to.
        /// </summary>
        public static bool CanSave(string filePath)
        {
            // Null or empty paths return false before any file object is built.
            if (string.IsNullOrEmpty(filePath))
                return false;

            // Any exception from building the file info or checking rights, such as a malformed
            // path, is swallowed and counts as not savable.
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                Library.Helpers.FileSecurityRights security = new Library.Helpers.FileSecurityRights(filePath);

                if (security.CanWrite() && !fileInfo.IsReadOnly)
                    return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
